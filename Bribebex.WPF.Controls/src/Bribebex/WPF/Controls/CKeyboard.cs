/*
 * An on-screen keyboard control that fills a grid named "Grid" in its template with buttons. Each
 * button sends key events through Win32.KeybdEvent. When the template is applied, InitKeys builds
 * one of two layouts. The full layout has 4×13 cells with digits, letters, symbols and function
 * keys; the digit-only layout has 4×3 cells. Unless IsFixedOrder is set, each group of character
 * keys is shuffled with a cryptographic random generator, so the on-screen positions change every
 * time the layout is built. The Shift key toggles the IsShift property, which every character key
 * reads at click time to decide whether to wrap its own code in code 16 events.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using KeyboardModels;
using Bribebex.WPF.Core;

namespace Bribebex.WPF.Controls
{
    public class CKeyboard : Control
    {
        /// <summary>
        /// One generator shared by every instance; NextIndex draws from it to pick key positions.
        /// </summary>
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        /// <summary>
        /// Ten digit keys. Each KeyboardKey pairs the code that is sent with a label and a shifted
        /// label. These static tables are shared by all instances and are only read here; RandomKey
        /// picks from them through per-build index lists.
        /// </summary>
        private static KeyboardKey[] _normalKeys =
        {
            CreateKey(49, "1", "!"),
            CreateKey(50, "2", "@"),
            CreateKey(51, "3", "#"),
            CreateKey(52, "4", "$"),
            CreateKey(53, "5", "%"),
            CreateKey(54, "6", "^"),
            CreateKey(55, "7", "&"),
            CreateKey(56, "8", "*"),
            CreateKey(57, "9", "("),
            CreateKey(48, "0", ")"),

        };
        /// <summary>
        /// Twenty-six letter keys with no shifted label; ShiftText stays null.
        /// </summary>
        private static KeyboardKey[] _abcKeys =
        {
            CreateKey(65, "A"),
            CreateKey(66, "B"),
            CreateKey(67, "C"),
            CreateKey(68, "D"),
            CreateKey(69, "E"),
            CreateKey(70, "F"),
            CreateKey(71, "G"),
            CreateKey(72, "H"),
            CreateKey(73, "I"),
            CreateKey(74, "J"),
            CreateKey(75, "K"),
            CreateKey(76, "L"),
            CreateKey(77, "M"),
            CreateKey(78, "N"),
            CreateKey(79, "O"),
            CreateKey(80, "P"),
            CreateKey(81, "Q"),
            CreateKey(82, "R"),
            CreateKey(83, "S"),
            CreateKey(84, "T"),
            CreateKey(85, "U"),
            CreateKey(86, "V"),
            CreateKey(87, "W"),
            CreateKey(88, "X"),
            CreateKey(89, "Y"),
            CreateKey(90, "Z")
        };
        /// <summary>
        /// Eleven symbol keys; the full layout fills exactly eleven cells with them.
        /// </summary>
        private static KeyboardKey[] _symbolKeys =
        {
            CreateKey(189, "-", "_"),
            CreateKey(187, "=", "+"),
            CreateKey(219, "[", "{"),
            CreateKey(221, "]", "}"),
            CreateKey(186, ";", ":"),
            CreateKey(222, "'", "\""),
            CreateKey(220, "\\", "|"),
            CreateKey(188, ",", "<"),
            CreateKey(190, ".", ">"),
            CreateKey(191, "/", "?"),
            CreateKey(192, "`", "~")
        };

        /// <summary>
        /// Run by the Close key in both layouts; if it is left unset, pressing Close does nothing
        /// because of the null-conditional call.
        /// </summary>
        public Action CloseAction
        {
            get { return (Action)GetValue(CloseActionProperty); }
            set { SetValue(CloseActionProperty, value); }
        }
        public static readonly DependencyProperty CloseActionProperty =
            DependencyProperty.Register("CloseAction", typeof(Action), typeof(CKeyboard));

        /// <summary>
        /// Run by the Clear key, which only the full layout has; an unset value makes the key a
        /// no-op.
        /// </summary>
        public Action ClearAction
        {
            get { return (Action)GetValue(ClearActionProperty); }
            set { SetValue(ClearActionProperty, value); }
        }
        public static readonly DependencyProperty ClearActionProperty =
            DependencyProperty.Register("ClearAction", typeof(Action), typeof(CKeyboard));

        /// <summary>
        /// Chosen once per template application: true builds the 4×3 digit pad, false builds the
        /// full keyboard. It also picks which style property each key binds to.
        /// </summary>
        public bool DigitOnly
        {
            get { return (bool)GetValue(DigitOnlyProperty); }
            set { SetValue(DigitOnlyProperty, value); }
        }
        public static readonly DependencyProperty DigitOnlyProperty =
            DependencyProperty.Register("DigitOnly", typeof(bool), typeof(CKeyboard),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// When true, RandomKey always takes the first remaining index, so keys appear in table
        /// order instead of shuffled.
        /// </summary>
        public bool IsFixedOrder
        {
            get { return (bool)GetValue(IsFixedOrderProperty); }
            set { SetValue(IsFixedOrderProperty, value); }
        }
        public static readonly DependencyProperty IsFixedOrderProperty =
            DependencyProperty.Register("IsFixedOrder", typeof(bool), typeof(CKeyboard),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Style bound to every key in the full layout. It is a binding, not a copy, so later
        /// changes restyle the existing keys.
        /// </summary>
        public Style KeyStyle
        {
            get { return (Style)GetValue(KeyStyleProperty); }
            set { SetValue(KeyStyleProperty, value); }
        }
        public static readonly DependencyProperty KeyStyleProperty =
            DependencyProperty.Register("KeyStyle", typeof(Style), typeof(CKeyboard));

        /// <summary>
        /// Style bound to every key when DigitOnly is true.
        /// </summary>
        public Style DigitKeyStyle
        {
            get { return (Style)GetValue(DigitKeyStyleProperty); }
            set { SetValue(DigitKeyStyleProperty, value); }
        }
        public static readonly DependencyProperty DigitKeyStyleProperty =
            DependencyProperty.Register("DigitKeyStyle", typeof(Style), typeof(CKeyboard));

        /// <summary>
        /// Read by each character key when it is clicked, not when it is built, so toggling it
        /// affects the keys already on screen.
        /// </summary>
        public bool IsShift
        {
            get { return (bool)GetValue(IsShiftProperty); }
            set { SetValue(IsShiftProperty, value); }
        }
        public static readonly DependencyProperty IsShiftProperty =
            DependencyProperty.Register("IsShift", typeof(bool), typeof(CKeyboard),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Makes WPF look up a default style keyed by CKeyboard. That style's template must contain
        /// an element named "Grid", or InitKeys throws.
        /// </summary>
        static CKeyboard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CKeyboard),
                new FrameworkPropertyMetadata(typeof(CKeyboard)));
        }

        /// <summary>
        /// keyCode is a byte, so the codes in the tables (at most 222) fit.
        /// </summary>
        private static KeyboardKey CreateKey(byte keyCode, string text, string shiftText = null)
        {
            KeyboardKey key = new KeyboardKey();
            key.SetKeyCode(keyCode);
            key.Text = text;
            key.ShiftText = shiftText;
            return key;
        }

        /// <summary>
        /// The grid only exists once the template is applied, so keys are built here rather than in
        /// a constructor.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitKeys();
        }
        /// <summary>
        /// Throws when the template has no Grid element by that name or that element is not a Grid.
        /// </summary>
        private void InitKeys()
        {
            Grid grid = Template.FindName("Grid", this) as Grid;
            if (grid == null)
                throw new NullReferenceException("Template Error");
            if (this.DigitOnly)
                InitDigitKeyBoard(grid);
            else
                InitNormalKeyBoard(grid);
        }
        /// <summary>
        /// Fills 52 cells row by row. Row 0 holds digits in columns 0–9, row 1 holds letters in
        /// 0–9, row 2 letters in 0–8, and row 3 letters in 0–6. The remaining cells below column 11
        /// take symbols, except row 3 column 11, which is the space cell. That makes 10 digits, 26
        /// letters (10+9+7) and 11 symbols (2+2+3+4), which uses up each index list exactly. Column
        /// 12 holds Close, Shift, Clear and Back from top to bottom.
        /// </summary>
        private void InitNormalKeyBoard(Grid grid)
        {
            int rowCount = 4;
            int colCount = 13;
            List<int> digitIndexes = this.GetChanceList(10);
            List<int> abcIndexes = this.GetChanceList(26);
            List<int> symbolIndexes = this.GetChanceList(11);

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            for (int colIndex = 0; colIndex < colCount; colIndex++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            Button key;
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                for (int colIndex = 0; colIndex < colCount; colIndex++)
                {
                    key = null;
                    // Tested first so that it is not caught by the symbol branch below, which
                    // accepts any column under 12.
                    if (rowIndex == 3 && colIndex == 11)
                    {
                        key = this.CreateSpaceKey();
                    }
                    else if ((rowIndex == 0 && colIndex < 10))
                    {
                        var keyInfo = this.RandomKey(_normalKeys, digitIndexes);
                        key = this.CreateNormalKey(keyInfo);
                    }
                    else if (((rowIndex == 1 && colIndex < 10)
                        || (rowIndex == 2 && colIndex < 9)
                        || (rowIndex == 3 && colIndex < 7)))
                    {
                        var keyInfo = RandomKey(_abcKeys, abcIndexes);
                        key = this.CreateNormalKey(keyInfo);
                    }
                    else if (colIndex < 12)
                    {
                        var keyInfo = RandomKey(_symbolKeys, symbolIndexes);
                        key = this.CreateNormalKey(keyInfo);
                    }
                    else if (rowIndex == 0 && colIndex == 12)
                    {
                        key = this.CreateFuncKey("Close", () => CloseAction?.Invoke());
                    }
                    else if (rowIndex == 1 && colIndex == 12)
                    {
                        // Sends a code 16 pair and flips IsShift, so shift stays on until pressed
                        // again rather than applying to one key.
                        key = this.CreateFuncKey("Shift", () =>
                            {
                                Win32.KeybdEvent(16, 0, 0, 0);
                                Win32.KeybdEvent(16, 0, 2, 0);
                                IsShift = !IsShift;
                            });
                    }
                    else if (rowIndex == 2 && colIndex == 12)
                    {
                        key = this.CreateFuncKey("Clear", () => ClearAction?.Invoke());
                    }
                    else if (rowIndex == 3 && colIndex == 12)
                    {
                        key = this.CreateFuncKey("Back", () =>
                        {
                            Win32.KeybdEvent(8, 0, 0, 0);
                            Win32.KeybdEvent(8, 0, 2, 0);
                        });
                    }
                    // Every cell is assigned a key, but the check keeps the placement step safe if
                    // a branch is added that leaves a cell empty.
                    if (key != null)
                    {
                        key.SetValue(Grid.RowProperty, rowIndex);
                        key.SetValue(Grid.ColumnProperty, colIndex);
                        grid.Children.Add(key);
                    }
                }
            }
        }
        /// <summary>
        /// Rows 0–2 take nine digits and row 3 column 1 takes the tenth, using all ten indexes.
        /// Close and Back sit on either side of it.
        /// </summary>
        private void InitDigitKeyBoard(Grid grid)
        {
            int rowCount = 4;
            int colCount = 3;
            List<int> digitIndexes = this.GetChanceList(10);
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            for (int colIndex = 0; colIndex < colCount; colIndex++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            Button key;
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                for (int colIndex = 0; colIndex < colCount; colIndex++)
                {
                    key = null;
                    if (rowIndex < 3 || (rowIndex == 3 && colIndex == 1))
                    {
                        var keyInfo = this.RandomKey(_normalKeys, digitIndexes);
                        key = this.CreateNormalKey(keyInfo);
                    }
                    else if (rowIndex == 3 && colIndex == 0)
                    {
                        key = this.CreateFuncKey("Close", () => CloseAction?.Invoke());
                    }
                    else if (rowIndex == 3 && colIndex == 2)
                    {
                        key = this.CreateFuncKey("Back", () =>
                        {
                            Win32.KeybdEvent(8, 0, 0, 0);
                            Win32.KeybdEvent(8, 0, 2, 0);
                        });
                    }
                    if (key != null)
                    {
                        key.SetValue(Grid.RowProperty, rowIndex);
                        key.SetValue(Grid.ColumnProperty, colIndex);
                        grid.Children.Add(key);
                    }
                }
            }
        }
        /// <summary>
        /// A blank cell: it is disabled and has no data context or handler, so it only occupies the
        /// grid slot.
        /// </summary>
        private CKey CreateSpaceKey()
        {
            CKey key = new CKey();
            if (this.DigitOnly)
                key.SetBinding(StyleProperty, new System.Windows.Data.Binding("DigitKeyStyle") { Source = this });
            else
                key.SetBinding(StyleProperty, new System.Windows.Data.Binding("KeyStyle") { Source = this });
            key.IsEnabled = false;
            return key;
        }
        /// <summary>
        /// The KeyboardKey becomes the button's DataContext, which gives the key's template access
        /// to its data. The click handler captures keyInfo. With IsShift set, the key's code pair
        /// is sent between a code 16 event with flag 0 and another with flag 2; otherwise only the
        /// key's own pair is sent.
        /// </summary>
        private CKey CreateNormalKey(KeyboardKey keyInfo)
        {
            CKey key = new CKey();
            if (this.DigitOnly)
                key.SetBinding(StyleProperty, new System.Windows.Data.Binding("DigitKeyStyle") { Source = this });
            else
                key.SetBinding(StyleProperty, new System.Windows.Data.Binding("KeyStyle") { Source = this });
            key.DataContext = keyInfo;
            key.Click += (sender, e) =>
                {
                    if (this.IsShift)
                    {
                        Win32.KeybdEvent(16, 0, 0, 0);
                        Win32.KeybdEvent(keyInfo.GetKeyCode(), 0, 0, 0);
                        Win32.KeybdEvent(keyInfo.GetKeyCode(), 0, 2, 0);
                        Win32.KeybdEvent(16, 0, 2, 0);
                    }
                    else
                    {
                        Win32.KeybdEvent(keyInfo.GetKeyCode(), 0, 0, 0);
                        Win32.KeybdEvent(keyInfo.GetKeyCode(), 0, 2, 0);
                    }
                };
            return key;
        }
        /// <summary>
        /// Function keys are CKey instances with text content and a click handler. A null action
        /// makes the key inert rather than throwing.
        /// </summary>
        private Button CreateFuncKey(string text, Action action)
        {
            Button button = new CKey();
            if (this.DigitOnly)
                button.SetBinding(StyleProperty, new System.Windows.Data.Binding("DigitKeyStyle") { Source = this });
            else
                button.SetBinding(StyleProperty, new System.Windows.Data.Binding("KeyStyle") { Source = this });
            button.Content = text;
            button.Click += (sender, e) =>
                {
                    action?.Invoke();
                };
            return button;
        }

        /// <summary>
        /// Returns 0..length-1. RandomKey removes one entry per call, so each list hands out every
        /// table index exactly once.
        /// </summary>
        private List<int> GetChanceList(int length)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < length; i++)
            {
                list.Add(i);
            }
            return list;
        }
        /// <summary>
        /// Sampling without replacement: it picks a position n among the remaining indexes, returns
        /// the table entry there, and removes it. For example, with indexes [0,1,2] and n=1, it
        /// returns keys[1] and leaves [0,2]. Calling it more times than the list's original length
        /// would hit an empty list and throw.
        /// </summary>
        private KeyboardKey RandomKey(KeyboardKey[] keys,List<int> indexes)
        {
            int n = 0;
            if (!this.IsFixedOrder)
                n = NextIndex(indexes.Count);
            int index = indexes[n];
            KeyboardKey key = keys[index];
            indexes.RemoveAt(n);
            return key;
        }
        /// <summary>
        /// Reduces four random bytes read as an unsigned 32-bit value modulo maxValue. For example,
        /// 4294967295 % 10 = 5. A non-positive maxValue returns 0 without drawing any bytes.
        /// </summary>
        private static int NextIndex(int maxValue)
        {
            if (maxValue <= 0)
                return 0;
            byte[] bytes = new byte[4];
            _random.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }
    }
}
