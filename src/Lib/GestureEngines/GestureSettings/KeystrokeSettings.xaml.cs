using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using NLog;
using PresentationAid.Lib.Enums;

namespace PresentationAid.Lib.GestureEngines.GestureSettings
{
    public partial class KeystrokeSettings : GestureEngineSettingsWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly KeystrokeEngine keystrokeEngine;

        public KeystrokeSettings(GestureEngine engine)
            : base(engine)
        {
            Logger.Trace("Init: KeystrokeSettings");

            // Throws InvalidCastException if the engine passed in is not a KeystrokeEngine.
            this.keystrokeEngine = (KeystrokeEngine)engine;

            // SettingGrid is null until InitializeComponent has run.
            InitializeComponent();
        }

        public override void CreateSettings()
        {
            //Only add the entries to the Grid if they have not already been created
            if (this.SettingGrid.RowDefinitions.Count > 1) { return; }

            //Setup a combobox for each Gesture.
            //Add a row to the Grid and set the Header Text to the GestureCommand
            //Add a combobox item for each Key
            for (int i = 1; i < Enum.GetNames(typeof(GestureCommand)).Length; i++)
            {
                //Create a new Row in the Grid
                this.SettingGrid.RowDefinitions.Add(new RowDefinition());

                // Add the TextBlock - Gesture Name
                TextBlock gestureTitleTextBlock = new TextBlock
                                                    {
                                                        Text = ((GestureCommand)i).ToString(),
                                                        Margin = new Thickness(15, 0, 15, 15),
                                                        FontSize = 16,
                                                        VerticalAlignment = VerticalAlignment.Center
                                                    };
                // The row number equals the GestureCommand value, so OnComboBoxSelectionChanged
                // can cast the row straight back to the gesture. Row 0 is the Auto row from the
                // XAML, and the loop starts at 1, so gesture value 0 gets no row.
                Grid.SetRow(gestureTitleTextBlock, i);
                this.SettingGrid.Children.Add(gestureTitleTextBlock);

                #region AddComboBox
                // Add a ComboBox
                ComboBox comboBox = new ComboBox();

                //Add a Control Item
                ComboBoxItem controlComboBoxItem = new ComboBoxItem
                                                        {
                                                            Content =
                                                                new TextBlock(
                                                                        new Bold(new Run("Take Control")))
                                                        };
                comboBox.Items.Add(controlComboBoxItem);

                // Add a Key Option for each item
                for (int x = 0; x <= (int)Enum.GetValues(typeof(Key)).Cast<Key>().Max(); x++)
                {
                    // The item at position x + 1 holds (Key)x, because "Take Control" takes
                    // position 0. Key has several names for some values, so the loop runs to the
                    // highest value, not the count of names.
                    ComboBoxItem comboBoxItem = new ComboBoxItem { Content = ((Key)x).ToString() };
                    comboBox.Items.Add(comboBoxItem);
                }

                comboBox.Margin = new Thickness(0, 0, 15, 15);
                comboBox.SelectionChanged += this.OnComboBoxSelectionChanged;
                Grid.SetRow(comboBox, i);
                Grid.SetColumn(comboBox, 1);
                this.SettingGrid.Children.Add(comboBox);
                #endregion AddComboBox
            }
        }

        public override void LoadSettings()
        {
            Logger.Debug("Method: LoadSettings");
            //Set the combobox Selected Item to the mapping held by the keystroke engine
            for (int i = 1; i < Enum.GetNames(typeof(GestureCommand)).Length; i++)
            {
                // First throws if CreateSettings has not run yet, so it must be called before
                // LoadSettings. The filter on column 1 skips the title TextBlock, which shares the
                // row but stays in column 0.
                var comboBox = (ComboBox)this.SettingGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == 1);
                // The control gesture row shows "Take Control" in place of its key, so its stored
                // mapping is not displayed.
                if (i == (int)this.keystrokeEngine.ControlGesture)
                {
                    comboBox.SelectedIndex = 0;
                }
                else
                {
                    for (int k = 0; k < Enum.GetNames(typeof(Key)).Length; k++)
                    {
                        if (k == (int)this.keystrokeEngine.GetMapping((GestureCommand)i))
                        {
                            // Setting SelectedIndex raises OnComboBoxSelectionChanged when the
                            // value changes, which writes the same mapping back to the engine. If
                            // no k matches, the box keeps its previous selection.
                            comboBox.SelectedIndex = k + 1; // Key is shifted up by one in the comboBox list.
                        }
                    }
                }
            }
        }

        //Event Handler - When the Combo Box changes,
        //  get the row number and set the value to the mapping held in KeystrokeEngine
        private void OnComboBoxSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            //Get the Row number from the sender
            var comboBox = (ComboBox)sender;
            // The row was set to the gesture value in CreateSettings, so it identifies which
            // gesture to update.
            int row = Grid.GetRow(comboBox);

            Logger.Trace("EventDetail: ComboBoxSelectionChanged - Row: {0}", row);

            //Set the Value of the mapping
            if (comboBox.SelectedIndex == 0)
            {
                Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetControlGesture");
                this.keystrokeEngine.ControlGesture = (GestureCommand)row;
            }
            else
            {
                Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetMapping");
                if (row == (int)this.keystrokeEngine.ControlGesture)
                {
                    // A row that held control is given a key instead, so the hold is released.
                    this.keystrokeEngine.ControlGesture = GestureCommand.None;
                }
                // For example, index 1 maps to Key value 0 and index 5 maps to Key value 4.
                this.keystrokeEngine.SetMapping((GestureCommand)row, (Key)(comboBox.SelectedIndex - 1)); // Shifting the Key down by 1
            }
        }
    }
}
