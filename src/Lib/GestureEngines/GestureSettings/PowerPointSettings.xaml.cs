using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NLog;
using PresentationAid.Lib.Enums;

namespace PresentationAid.Lib.GestureEngines.GestureSettings
{
    public partial class PowerPointSettings : GestureEngineSettingsWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly PowerPointEngine powerPointEngine;

        public PowerPointSettings(GestureEngine engine)
            : base(engine)
        {
            Logger.Trace("Init: PowerPointSettings");

            // Throws InvalidCastException if the engine passed in is not a PowerPointEngine.
            this.powerPointEngine = (PowerPointEngine)engine;

            InitializeComponent();
        }

        public override void CreateSettings()
        {
            //Only add the entries to the Grid if they have not already been created
            if (this.SettingGrid.RowDefinitions.Count > 1) { return; }

            //Setup a combobox for each Gesture.
            //Add a row to the Grid and set the Header Text to the GestureCommand
            //Add a combobox item for each SlideShowCommand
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
                // The row number equals the GestureCommand value, which the selection handler
                // relies on to pick the gesture.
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

                // Add a SlideShowCommand Option for each item
                for (int x = 0; x < Enum.GetNames(typeof (SlideShowCommand)).Length; x++)
                {
                    // The item at position x + 1 holds (SlideShowCommand)x, because "Take Control"
                    // takes position 0.
                    ComboBoxItem comboBoxItem = new ComboBoxItem
                    {
                        Content = new TextBlock(new Bold(new Run(((SlideShowCommand)x).ToString())))
                    };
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
            //Set the combobox Selected Item to the mapping held by the slideshow engine
            for (int i = 1; i < Enum.GetNames(typeof(GestureCommand)).Length; i++)
            {
                // As in KeystrokeSettings, this needs the combo boxes built by CreateSettings, or
                // First throws.
                var comboBox = (ComboBox)this.SettingGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == 1);
                if (i == (int)this.powerPointEngine.ControlGesture)
                {
                    comboBox.SelectedIndex = 0;
                }
                else
                {
                    for (int k = 0; k < Enum.GetNames(typeof(SlideShowCommand)).Length; k++)
                    {
                        if (k == (int)this.powerPointEngine.GetMapping((GestureCommand)i))
                        {
                            // Setting SelectedIndex raises OnComboBoxSelectionChanged, which
                            // writes the value back to the engine.
                            comboBox.SelectedIndex = k + 1; // SlideShowCommand is shifted up by one in the comboBox list.
                        }
                    }
                }
            }
        }

        //Event Handler - When the Combo Box changes,
        //  get the row number and set the value to the mapping held in PowerPointEngine
        private void OnComboBoxSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            //Get the Row number from the sender
            var comboBox = (ComboBox)sender;
            int row = Grid.GetRow(comboBox);

            Logger.Trace("EventDetail: ComboBoxSelectionChanged - Row: {0}, SelectedIndex: {1}", row, comboBox.SelectedIndex);

            //Set the Value of the mapping
            if (comboBox.SelectedIndex == 0)
            {
                Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetControlGesture");
                this.powerPointEngine.ControlGesture = (GestureCommand)row;
            }
            else
            {
                Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetMapping");
                // For example, index 1 maps to SlideShowCommand value 0.
                this.powerPointEngine.SetMapping((GestureCommand)row, (SlideShowCommand)(comboBox.SelectedIndex - 1)); // Shifting the SlideshowCommand down by 1
            }
            //Special Case: Check to see if the Control Gesture was unchecked, release the hold
            if (row == (int)this.powerPointEngine.ControlGesture && comboBox.SelectedIndex != 0)
            {
                this.powerPointEngine.ControlGesture = GestureCommand.None;
            }
        }
    }
}
