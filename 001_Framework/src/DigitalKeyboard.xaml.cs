/*
 * Numeric keyboard dialog, plus the pure key-to-text rule it delegates to. Every constructor runs
 * the private one, which sets up buttons and state; the public ones then set their own fields and
 * redraw. Keys reach SetEditingText through Key_Click, and presets through AddPreset.
 * SetEditingText writes into _text or _upperText depending on which box has focus, clears the
 * message, redraws and may confirm at once. Confirm_Click runs Check, which either shows a refusal
 * and keeps the dialog open or sets ReturnValue and closes it with true.
 */
using Configuration;
using IXVOTRA.Common.Enum;
using MaterialDesignThemesBase;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Framework
{
    /// <summary>
    /// The numeric keyboard dialog. It edits one number inside a ValueRangeType, a lower/upper pair,
    /// plain text such as an IP address, or a password checked against a list. OK closes it only
    /// with an entry it accepts; ReturnValue holds the typed text.
    /// </summary>
    public partial class DigitalKeyboard : RangeWindowBase
    {
        /// <summary>
        /// Null selects free text mode: KeyboardInput treats "-" and "." as ordinary characters,
        /// and Check accepts any non-empty entry.
        /// </summary>
        private readonly ValueRangeType _valueRange;
        /// <summary>
        /// -1 allows any number of decimals, and 0 disables the point key. A positive count refuses
        /// further digits once that many follow the separator.
        /// </summary>
        private readonly int _decimalDigits;
        private readonly bool _isSign;
        private readonly bool _isAllowEmpty;
        private readonly bool _isPassword;
        /// <summary>
        /// When non-null, Check tests only membership in this list, before every other rule, even
        /// when the entry is shown in plain text.
        /// </summary>
        private readonly List<string> _passwords;
        private readonly string _passwordErrorMessage;
        private readonly bool _enableEq;
        private readonly bool _isRange;
        private readonly AltitudeTipInfoType _tipType;
        /// <summary>
        /// Starts as txtInput and then follows focus; keys and presets write into whichever box
        /// this holds.
        /// </summary>
        private TextBox _editing;
        /// <summary>
        /// Unmasked text of the lower or only value; txtInput shows it either as is or as stars.
        /// </summary>
        private string _text = string.Empty;
        private string _upperText = string.Empty;

        /// <summary>
        /// Set from _text on both OK and Cancel, so after Cancel it holds the edited text, not the
        /// starting value.
        /// </summary>
        public string ReturnValue { get; protected set; } = string.Empty;
        /// <summary>
        /// Lower and Upper are written only when Check accepts a range entry; Symbol is copied from
        /// the range passed in.
        /// </summary>
        public KeyboardUnitRange RangeUnitKeyBoardReturnValue { get; } = new KeyboardUnitRange();

        /// <summary>
        /// The most characters one value may have; 0 is no limit.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// Text or password entry: digits and points, no range. maxLength 0 is no limit. With validPws the entry is
        /// masked and OK takes only one of them (warningTip otherwise); enableEq takes it as soon as it is typed.
        /// </summary>
        public DigitalKeyboard(string title, string currentValue = "", int maxLength = 0, bool isSign = false, bool enableOk = true,
            bool isShowPlainText = false, bool isAllowEmpty = false, List<string> validPws = null, bool enableEq = false, string warningTip = null)
            : this(title, null, currentValue, -1, isSign, isAllowEmpty, AltitudeTipInfoType.Unknow, false)
        {
            MaxLength = maxLength;
            btnConfirm.IsEnabled = enableOk;
            // Masking needs both a list and no request for plain text.
            _isPassword = validPws != null && !isShowPlainText;
            _passwords = validPws;
            _enableEq = enableEq;
            _passwordErrorMessage = warningTip;
            // Drawn again because the private constructor showed the text before _isPassword was
            // set, which left it unmasked.
            ShowValues();
        }

        /// <summary>
        /// Password entry checked against passwordlist; showErrorInfo shows errInfo on a wrong one.
        /// </summary>
        public DigitalKeyboard(string title, string currentValue, int maxLength, bool isSign, bool enableOk, List<string> passwordlist, bool showErrorInfo, string errInfo)
            : this(title, currentValue, maxLength, isSign, enableOk, false, false, passwordlist, false, showErrorInfo ? errInfo : string.Empty)
        {
        }

        /// <summary>
        /// One number inside valueRange with at most decimalDigits decimals (-1: any, 0: whole numbers).
        /// </summary>
        public DigitalKeyboard(string title, ValueRangeType valueRange, string currentValue, int decimalDigits = -1, bool isSign = false,
            bool isAllowEmpty = false, AltitudeTipInfoType altitudeTipInfoType = AltitudeTipInfoType.Unknow)
            : this(title, valueRange, currentValue, decimalDigits, isSign, isAllowEmpty, altitudeTipInfoType, false)
        {
        }

        public DigitalKeyboard(string title, ValueRangeType valueRange, string currentValue, AltitudeTipInfoType tipEnum)
            : this(title, valueRange, currentValue, -1, false, false, tipEnum, false)
        {
        }

        /// <summary>
        /// A lower and upper value, both inside valueRange, lower below upper.
        /// </summary>
        public DigitalKeyboard(string title, KeyboardUnitRange range, ValueRangeType valueRange, int decimalDigits = -1, bool isSign = false)
            : this(title, valueRange, range?.Lower.ToString() ?? string.Empty, decimalDigits, isSign, false, AltitudeTipInfoType.Unknow, true)
        {
            // Set after the private constructor has run, so ShowValues is needed again. A range of
            // 1 to 5 shows "1" in txtInput and "5" in txtUpper.
            _upperText = range?.Upper.ToString() ?? string.Empty;
            RangeUnitKeyBoardReturnValue.Symbol = range?.Symbol;
            ShowValues();
        }

        private DigitalKeyboard(string title, ValueRangeType valueRange, string currentValue, int decimalDigits, bool isSign,
            bool isAllowEmpty, AltitudeTipInfoType tipType, bool isRange)
        {
            InitializeComponent();
            _valueRange = valueRange;
            _decimalDigits = decimalDigits;
            // A range whose minimum is below zero enables the minus key even when isSign is false.
            _isSign = isSign || (valueRange != null && valueRange.HasRange && valueRange.MinValue < 0);
            _isAllowEmpty = isAllowEmpty;
            _tipType = tipType;
            _isRange = isRange;
            // A null starting value becomes empty, and surrounding spaces are dropped.
            _text = currentValue?.Trim() ?? string.Empty;
            txbTitle.Text = title;
            txbRange.Text = valueRange?.RangeText ?? string.Empty;
            btnMinus.IsEnabled = _isSign;
            btnPoint.IsEnabled = decimalDigits != 0;
            // The hint button appears only for these three tip types.
            btnTip.Visibility = tipType is AltitudeTipInfoType.AltitudeDiff or AltitudeTipInfoType.InnerPressureSource or AltitudeTipInfoType.ExternPressureSource
                ? Visibility.Visible : Visibility.Collapsed;
            txtUpper.Visibility = isRange ? Visibility.Visible : Visibility.Collapsed;
            _editing = txtInput;
            ShowValues();
        }

        /// <summary>
        /// Adds a button that puts a fixed value into the input (used for preset values).
        /// </summary>
        protected void AddPreset(string caption, double value)
        {
            var button = new Button { Content = caption, Margin = new Thickness(0, 4, 8, 0) };
            // value.ToString() uses the current culture, the same one KeyboardInput uses for the
            // separator. The preset replaces the whole text of the focused box.
            button.Click += (s, e) => SetEditingText(value.ToString());
            presetPanel.Children.Add(button);
        }

        private void ShowValues()
        {
            // One star per character, so the length shows but the content does not.
            txtInput.Text = _isPassword ? new string('*', _text.Length) : _text;
            txtUpper.Text = _upperText;
        }

        private void SetEditingText(string text)
        {
            if (_editing == txtUpper)
                _upperText = text;
            else
                _text = text;
            // Any edit removes the previous refusal message.
            txbMessage.Text = string.Empty;
            ShowValues();
            // With enableEq, the moment _text equals a listed password the dialog confirms without
            // OK being pressed.
            if (_enableEq && _passwords != null && _passwords.Contains(_text))
                Confirm_Click(this, null);
        }

        private void Input_GotFocus(object sender, RoutedEventArgs e)
        {
            _editing = (TextBox)sender;
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            // Clicks whose source is not a button with a string caption are ignored.
            if (e.OriginalSource is not Button button || button.Content is not string key)
                return;
            if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
            string text = _editing == txtUpper ? _upperText : _text;
            // Free text mode applies when there is no range; MaxLength limits each box separately.
            SetEditingText(KeyboardInput.Apply(text, key, _valueRange == null, _decimalDigits, MaxLength));
        }

        private void Tip_Click(object sender, RoutedEventArgs e)
        {
            new HeadHeightHintWindow(_tipType).ShowDialog();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnValue = _text;
            DialogResult = false;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string error = Check();
            if (error != null)
            {
                // The dialog stays open so the entry can be corrected.
                txbMessage.Text = error;
                return;
            }
            ReturnValue = _text;
            DialogResult = true;
        }

        /// <summary>
        /// The reason the entry is refused, or null when it is accepted.
        /// </summary>
        protected virtual string Check()
        {
            LanguageResource res = LanguageHelper.LanguageResource;
            // Password mode: a custom warning replaces the default text when one was given.
            if (_passwords != null)
                return _passwords.Contains(_text) ? null : _passwordErrorMessage ?? res["PasswordError"];
            // Only _text is tested for emptiness. Range mode refuses an empty lower value even
            // when isAllowEmpty is set.
            if (_text.Length == 0)
                return _isAllowEmpty && !_isRange ? null : res["InputCannotBeEmpty"];
            if (_valueRange == null)
                return null;
            // Parsing and bounds are ValueRangeType's job; lower receives the parsed value.
            if (!_valueRange.TryAccept(_text, out double lower))
                return res["OutOfRange"] + " " + _valueRange.RangeText;
            if (!_isRange)
                return null;
            if (!_valueRange.TryAccept(_upperText, out double upper))
                return res["OutOfRange"] + " " + _valueRange.RangeText;
            // Equal values are refused too; for example, 5 and 5.
            if (lower >= upper)
                return res["LowerMustBeLessThanUpper"];
            // Written only after both values pass, so a refused entry leaves the previous Lower
            // and Upper untouched.
            RangeUnitKeyBoardReturnValue.Lower = lower;
            RangeUnitKeyBoardReturnValue.Upper = upper;
            return null;
        }
    }

    /// <summary>
    /// How one key changes the typed text of a numeric keyboard.
    /// </summary>
    public static class KeyboardInput
    {
        /// <summary>
        /// Returns the new text without changing anything else. "C" clears the text; "←" drops the
        /// last character and leaves empty text as it is.
        /// </summary>
        public static string Apply(string text, string key, bool isText, int decimalDigits, int maxLength)
        {
            switch (key)
            {
                case "C":
                    return string.Empty;
                case "←":
                    return text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                case "-":
                    // In free text mode, break falls through to the append path, so the key is
                    // added like a digit.
                    if (isText)
                        break;
                    // Toggles the sign at the front: "12" becomes "-12", and pressing again gives
                    // "12".
                    return text.StartsWith("-") ? text.Substring(1) : "-" + text;
                case ".":
                    if (isText)
                        break;
                    string point = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    // With "." as the separator: "" gives "0.", "-" gives "-0.", and "1.5" stays
                    // unchanged. With decimalDigits 0 the text never changes.
                    return decimalDigits == 0 || text.Contains(point) ? text : (text.TrimStart('-').Length == 0 ? text + "0" : text) + point;
            }
            // Checked only for appended keys; clear, backspace, and the numeric sign and point
            // keys return earlier.
            if (maxLength > 0 && text.Length >= maxLength)
                return text;
            if (!isText && decimalDigits > 0)
            {
                int pointIndex = text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
                // With decimalDigits 2, "3.14" has its point at index 1 and 4-1-1 = 2 decimals, so
                // a further digit is refused; "3.1" still takes one.
                if (pointIndex >= 0 && text.Length - pointIndex - 1 >= decimalDigits)
                    return text;
            }
            return text + key;
        }
    }
}
