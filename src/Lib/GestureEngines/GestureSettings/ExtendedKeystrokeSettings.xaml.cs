/*
 * Builds a settings grid that maps each gesture command to a primary and an alternate keystroke,
 * and writes each change straight into the extended keystroke engine. CreateSettings adds one row
 * per command with a label and two combo boxes. LoadSettings then selects entries from the
 * engine's current mappings. OnComboBoxSelectionChanged stores every selection. A command is tied
 * to its grid row number and a box is found by row and column, so CreateSettings must run before
 * LoadSettings.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PresentationAid.Lib.Enums;
using NLog;

namespace PresentationAid.Lib.GestureEngines.GestureSettings
{
    public partial class ExtendedKeystrokeSettings : GestureEngineSettingsWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ExtendedKeystrokeEngine extendedKeystrokeEngine;

        public ExtendedKeystrokeSettings(GestureEngine engine) : base(engine)
        {
            Logger.Trace("Init: ExtendedKeystrokeSettings");
            // All later reads and writes go through this engine; the cast throws if the engine
            // given is of another type.
            extendedKeystrokeEngine = (ExtendedKeystrokeEngine)engine;
            InitializeComponent();
        }

        public override void CreateSettings()
        {
            // do it only once
            if (SettingGrid.RowDefinitions.Count > 1)
            {
                return;
            }

            // Value 0 gets no row, so row i shows (GestureCommand)i and the row index later cast
            // back to a command depends on this numbering.
            for (var i = 1; i < Enum.GetNames(typeof(GestureCommand)).Length; i++)
            {
                SettingGrid.RowDefinitions.Add(new RowDefinition());
                var tb = new TextBlock
                {
                    Text = ((GestureCommand)i).ToString(),
                    Margin = new Thickness(15, 0, 15, 15),
                    FontSize = 16,
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetRow(tb, i);
                SettingGrid.Children.Add(tb);

                var cb = new ComboBox();
                // The primary list has this extra first entry, so primary index k stands for
                // (Key)(k-1); for example index 5 is (Key)4.
                var item = new ComboBoxItem { Content = new TextBlock(new Bold(new Run("Take Control"))) };
                cb.Items.Add(item);
                // Adds one item for every integer from 0 up to the largest Key value, so the
                // position of an item after the first entry follows the key number.
                for (var j = 0; j <= (int)Enum.GetValues(typeof(Key)).Cast<Key>().Max(); j++)
                {
                    item = new ComboBoxItem { Content = ((Key)j).ToString() };
                    cb.Items.Add(item);
                }
                cb.Margin = new Thickness(0, 0, 15, 15);
                cb.SelectionChanged += OnComboBoxSelectionChanged;
                Grid.SetRow(cb, i);
                Grid.SetColumn(cb, 1);
                SettingGrid.Children.Add(cb);

                // The alternate list has no extra entry, so its index equals the key number.
                cb = new ComboBox();
                for (var j = 0; j <= (int)Enum.GetValues(typeof(Key)).Cast<Key>().Max(); j++)
                {
                    var item2 = new ComboBoxItem { Content = ((Key)j).ToString() };
                    cb.Items.Add(item2);
                }
                cb.Margin = new Thickness(0, 0, 15, 15);
                cb.SelectionChanged += OnComboBoxSelectionChanged;
                Grid.SetRow(cb, i);
                Grid.SetColumn(cb, 2);
                SettingGrid.Children.Add(cb);
            }
        }

        public override void LoadSettings()
        {
            Logger.Debug("Method: LoadSettings");
            for (var i = 1; i < Enum.GetNames(typeof(GestureCommand)).Length; i++)
            {
                // First throws if CreateSettings has not yet built this row.
                var cb = (ComboBox)SettingGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == 1);
                // The control gesture row selects Take Control and leaves its alternate box
                // untouched.
                if (i == (int)extendedKeystrokeEngine.ControlGesture)
                {
                    cb.SelectedIndex = 0;
                }
                else
                {
                    var cb2 = (ComboBox)SettingGrid.Children.Cast<UIElement>().First(e => Grid.GetRow(e) == i && Grid.GetColumn(e) == 2);
                    for (var j = 0; j < Enum.GetNames(typeof(Key)).Length; j++)
                    {
                        if (j == (int)extendedKeystrokeEngine.GetMapping((GestureCommand)i))
                        {
                            // Setting SelectedIndex raises OnComboBoxSelectionChanged, which
                            // writes the same mapping back to the engine and sets whether the
                            // alternate box is enabled.
                            cb.SelectedIndex = j + 1;
                        }
                        if (j == (int)extendedKeystrokeEngine.GetAlternateMapping((GestureCommand)i))
                        {
                            cb2.SelectedIndex = j;
                        }
                    }
                }
            }
        }

        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (ComboBox)sender;
            var row = Grid.GetRow(cb);
            var column = Grid.GetColumn(cb);
            if (column == 1)
            {
                Logger.Trace("EventDetail: ComboBoxSelectionChanged - Row: {0}, Column: {1}, SelectedIndex: {2}", row, column, cb.SelectedIndex);
                // Index 0 is Take Control: this row's command becomes the engine's control
                // gesture.
                if (cb.SelectedIndex == 0)
                {
                    Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetControlGesture");
                    extendedKeystrokeEngine.ControlGesture = (GestureCommand)row;
                }
                else
                {
                    Logger.Trace("EventDetail: ComboBoxSelectionChanged - SetMapping");
                    // A row that leaves Take Control for a key stops being the control gesture, so
                    // the engine falls back to None before the key is stored.
                    if (row == (int)extendedKeystrokeEngine.ControlGesture)
                    {
                        extendedKeystrokeEngine.ControlGesture = GestureCommand.None;
                    }
                    // Undoes the Take Control offset: index 3 stores (Key)2.
                    extendedKeystrokeEngine.SetMapping((GestureCommand)row, (Key)(cb.SelectedIndex - 1));
                }
                var cb2 = (ComboBox)SettingGrid.Children.Cast<UIElement>().First(el => Grid.GetRow(el) == row && Grid.GetColumn(el) == 2);
                // Index 0 or 1 (Take Control or key 0) disables the alternate box; setting it to 0
                // raises this handler for column 2 when the index changes, which stores (Key)0 as
                // the alternate.
                if (cb.SelectedIndex <= 1)
                {
                    cb2.SelectedIndex = 0;
                    cb2.IsEnabled = false;
                }
                else
                {
                    cb2.IsEnabled = true;
                }
                return;
            }

            Logger.Trace("MethodDetail: ComboBoxSelectionChanged - SetAlternateMapping");
            // No offset here, since the alternate list has no Take Control entry.
            extendedKeystrokeEngine.SetAlternateMapping((GestureCommand)row, (Key)cb.SelectedIndex);
        }
    }
}
