/*
 * Runs an on-screen keyboard dialog that edits one text value and returns it through Result and
 * the dialog result. On-screen buttons and the physical keyboard both feed
 * AddValueToKeyBoardInput, or, in pinyin mode, the native IME engine held in _imeContent.
 * RefreshCandidateList writes the engine's composition into the text box as a selected run and
 * replaces that run on each refresh until a candidate, space or Enter commits it. Handwriting mode
 * reuses the same candidate strip, fed by recognition results instead of the engine. Because
 * on-screen buttons take focus away, caret and selection are saved on lost focus and restored
 * before each edit. In password mode the real text is kept in Result while the box shows one mask
 * per character.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using Localization;
using MaterialDesignThemes.Wpf;
using MaterialDesignThemesBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;
using static Localization.IMECore;

namespace Framework
{
    /// <summary>
    /// AlphabetKeyBoard.xaml 的交互逻辑
    /// </summary>
    public partial class AlphabetKeyBoard : SettingWindow
    {
        #region Private Properties

        /// <summary>
        /// Set only by the public constructors and applied as the window title in OnLoaded, after
        /// the constructor bodies have finished.
        /// </summary>
        private string _keyboardTitle;
        /// <summary>
        /// Starting text. InitKeyBoardInput copies it into Result and shows it, masked when the
        /// keyboard opens in password mode.
        /// </summary>
        private string _currentValue;
        /// <summary>
        /// Copied to KeyBoardInput.MaxLength, where 0 means no character limit. It stays 0 unless
        /// the length constructor is called with isBytesLength false.
        /// </summary>
        private int _maxStringLength = 0;
        /// <summary>
        /// A value of -1 turns off the UTF-8 byte checks in AddValueToKeyBoardInput and
        /// ConfirmButtonClick. Any other value is the largest byte count the box may reach.
        /// </summary>
        private int _maxBytesLength = -1;
        /// <summary>
        /// Flipped at runtime by CheckPassWordClick, so it tells whether the box is showing masks
        /// right now. Result is only kept in step with each edit while this is true.
        /// </summary>
        private bool _isPassWord;
        /// <summary>
        /// When true, OnLoaded never starts in pinyin mode and disables the ChineseInput button.
        /// </summary>
        private bool _isOnlyEnglish;

        /// <summary>
        /// Matches exactly one ASCII letter or an apostrophe. In pinyin mode, only such physical
        /// key text goes to the IME engine; anything else is inserted as typed.
        /// </summary>
        private Regex _wordCheck = new Regex("^[A-Za-z']$");

        /// <summary>
        /// The layout currently shown. LoadKeyBoardPattern picks the button table from it, and the
        /// input handlers choose between IME and direct insertion by it.
        /// </summary>
        private KeyBoardPattern _keyBoardPattern = KeyBoardPattern.Lower;
        /// <summary>
        /// The layout to go back to when "abc" is pressed on a digit or symbol page. While it is
        /// Chinese, keys typed on those pages first commit the pending pinyin candidate.
        /// </summary>
        private KeyBoardPattern _keyBoardMainPattern = KeyBoardPattern.Lower;
        /// <summary>
        /// 记录输入框的焦点
        /// </summary>
        private int _keyBoardCursorIndex;
        /// <summary>
        /// This and the fields around it are a snapshot taken on lost focus or by explicit
        /// RecordKeyBoardInputStatus calls. RecoverKeyBoardInputStatus puts the snapshot back once.
        /// </summary>
        private int _keyBoardSelectionStart;
        private int _keyBoardSelectionLength;
        /// <summary>
        /// True while a snapshot is waiting to be restored. RecoverKeyBoardInputStatus clears it,
        /// so each snapshot is applied at most once.
        /// </summary>
        private bool _keyBoardIsLoseFocus;
        /// <summary>
        /// While true, candidates come from handwriting recognition rather than the IME.
        /// RefreshCandidateList and the space and confirm handlers then bypass the engine.
        /// </summary>
        private bool _keyBoardInHandWrite;
        /// <summary>
        /// Native IME context. It stays zero until InitIME runs on a worker thread, either from
        /// ChangeChinesePatternStatus or lazily from IMEAddStringKey.
        /// </summary>
        private nint _imeContent = IntPtr.Zero;
        /// <summary>
        /// Keeps keys that arrive during lazy engine setup in order on the UI thread.
        /// </summary>
        private Task _imeKeyTask;
        /// <summary>
        /// Raw candidate texts shared by both sources: ImeCandidate refills it from the engine, and
        /// HandWriteCandidateCreated refills it from recognition. RefreshStandardCandidateList
        /// turns it into bound items.
        /// </summary>
        private List<string> _candidateStrs = new List<string>();
        /// <summary>
        /// The value handed back to the caller. In password mode, every edit applies the same
        /// insert or remove to it at the same index as the masked box text. Otherwise
        /// ConfirmButtonClick copies the box text into it.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Bound to CandidateList in OnLoaded, so adding items here is what makes candidates
        /// appear. RefreshCandidateList clears it before each reload.
        /// </summary>
        private ObservableCollection<CandidateItemInfo> _candidates = new ObservableCollection<CandidateItemInfo>();
        /// <summary>
        /// Items for the expanded history list. InitMemoryRecordList rebuilds it from
        /// _memoryRecordStrs, and the operation-mode handlers flip flags on every item.
        /// </summary>
        private ObservableCollection<CandidateItemInfo> _memoryRecords = new ObservableCollection<CandidateItemInfo>();

        /// <summary>
        /// Compared only with None here, in MemoryAdd.
        /// </summary>
        private KeyboardMemoryType _memoryType = KeyboardMemoryType.None;
        private List<XKeyboardMemoryDataVM> _memoryRecordStrs;
        private System.Collections.IEnumerable _recommendList;
        /// <summary>
        /// Width of the one-line history strip, captured in OnLoaded before InitMemoryRecords uses
        /// it to size six equal slots.
        /// </summary>
        private double _memoryLineOneActualWidth = 0;

        private const char _separator = ',';
        /// <summary>
        /// Number of candidates RefreshStandardCandidateList adds per dispatcher pass, so a long
        /// list loads in slices instead of all at once.
        /// </summary>
        private int _candidatePreviewLoad = 10;
        /// <summary>
        /// Upper bound on how many engine candidates ImeCandidate reads. It is also passed to
        /// ImeSelectCandidate with the chosen index.
        /// </summary>
        private int _candidateCount = 100;
        /// <summary>
        /// Terminator searched for in each fixed-size candidate buffer; the text before it is the
        /// candidate.
        /// </summary>
        private const char _candidateRemoverSymbol = '\0';

        /// <summary>
        /// Text that WPF reports for the Enter key in TextInput. InputPreviewTextInput treats it as
        /// pressing the confirm button.
        /// </summary>
        private const string _enterSymbol = "\r";
        private const string _separatorWord = "分词";
        private const string _separatorSymbol = "'";
        /// <summary>
        /// Labels for the page-switch keys. They are both shown on buttons through the layout
        /// tables and compared in GoSubKeyBoard and ToggleCase, so any change must keep both in
        /// step.
        /// </summary>
        private const string _wordKeyboard = "abc";
        private const string _symbolDigitalKeyboard = "#12";
        private const string _digitalKeyboard = "123";
        private const string _symbolKeyboard = "#+=";

        /// <summary>
        /// 手写语言的本地化名称(中文/英语)
        /// </summary>
        private const string _handWriteLanguageDisplayName = "CultureName";
        /// <summary>
        /// 替换字符串
        /// </summary>
        private const string _replaceStr = "●";
        /// <summary>
        /// 空格字符
        /// </summary>
        private const string _spaceStr = " ";
        private const string _comma = ",";
        private const string _commaChinese = "，";
        private const string _period = ".";
        private const string _periodChinese = "。";
        private const string _exclamation = "!";
        private const string _exclamationChinese = "！";
        private const string _question = "?";
        private const string _questionChinese = "？";
        private const string _chineseSignal = "zh-";
        /// <summary>
        /// Shown on the language key of the pinyin layout in place of the language icon, so the key
        /// shows that pinyin is active.
        /// </summary>
        private const string _chineseShow = "中";

        /// <summary>
        /// Lower-case layout as button contents per row, matched to the row's buttons by position.
        /// Strings are typed keys or page-switch labels; each Image is a separate icon instance
        /// because a WPF element can sit in only one button at a time. Every table here holds 11,
        /// 10, 11 and 6 entries for rows one to four.
        /// </summary>
        private Dictionary<RowType, List<object>> _lowerWord = new Dictionary<RowType, List<object>>
        {
            {RowType.RowOne,new List<object>(){"q","w","e","r","t","y","u","i","o","p",new Image{Width=40, Height=40, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
            {RowType.RowTwo,new List<object>(){"a","s","d","f","g","h","j","k","l",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
            {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")},
                "z","x","c","v","b","n","m",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
            {RowType.RowFour,new List<object>(){_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Same layout as _lowerWord with capital letters. ToggleCase switches between the two.
        /// </summary>
        private Dictionary<RowType, List<object>> _capitalWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"Q","W","E","R","T","Y","U","I","O","P",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")}  } },
             {RowType.RowTwo,new List<object>(){"A","S","D","F","G","H","J","K","L",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")}, "Z","X","C","V","B","N","M",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
            {RowType.RowFour,new List<object>(){_symbolDigitalKeyboard,new Image{Width=60, Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Pinyin layout. Letters go to the IME engine instead of the box, and the language key
        /// shows _chineseShow.
        /// </summary>
        private Dictionary<RowType, List<object>> _chineseWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"q","w","e","r","t","y","u","i","o","p",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"a","s","d","f","g","h","j","k","l",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")}, "z","x","c","v","b","n","m",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
             {RowType.RowFour,new List<object>(){ _symbolDigitalKeyboard, _chineseShow,new Image{Width=60, Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ", _symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Digit page reached with "#12". Row three's "#+=" keys lead to the symbol page and row
        /// four's "abc" keys return to the main layout.
        /// </summary>
        private Dictionary<RowType, List<object>> _digitalWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne,new List<object>(){"1","2","3","4","5","6","7","8","9","0",new Image{Width=40,Height=40, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"-","+","*","/","(",")","=","\"","'",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_symbolKeyboard,"°",":",",","?","!",".","_","Ω","℃",_symbolKeyboard} },
            {RowType.RowFour,new List<object>(){_wordKeyboard,new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Full-width punctuation variant of the digit page.
        /// </summary>
        private Dictionary<RowType, List<object>> _digitalWordChinese = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne,new List<object>(){"1","2","3","4","5","6","7","8","9","0",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"-","+","*","/","（","）","=","“”","‘’",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_symbolKeyboard,"°","：","，","？","！","。","——","Ω","℃",_symbolKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard, new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Symbol page. Row three's "123" keys return to the digit page.
        /// </summary>
        private Dictionary<RowType, List<object>> _symbolWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"[","]","{","}","#","%","^","·","…","@",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){ ";","\\","|","~","<",">","$","&","`",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_digitalKeyboard,"°",":",",","?","!",".","_","+","=",_digitalKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard,new Image{Width=60, Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        /// <summary>
        /// Full-width punctuation variant of the symbol page.
        /// </summary>
        private Dictionary<RowType, List<object>> _symbolWordChinese = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"[","]","{","}","#","%","^","·","……","@",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"；","、","|","~","《","》","$","&","`",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_digitalKeyboard,"°","：","，","？","！","。","——","+","=",_digitalKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard, new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

        #endregion
        #region Object Methods

        /// <summary>
        /// Shared base constructor. Both public constructors chain to it, then set their fields in
        /// their own bodies; the real setup waits for Loaded, when those fields are already filled.
        /// </summary>
        private AlphabetKeyBoard(bool isSourceInitialize = false) : base(isSourceInitialize)
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Builds the visible state once the window has loaded. ItemsSource is bound before any
        /// candidate refresh, and the strip width is read before InitMemoryRecords uses it to size
        /// history slots.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Starts in pinyin when the global flag set by ChangePattern says the last keyboard
            // ended in pinyin. No IME context exists yet, so the first letter key creates it
            // through IMEAddStringKey.
            if (SystemStatusManager.Instance.IsChineseInputMethod && !_isOnlyEnglish && !_isPassWord)
            {
                _keyBoardPattern = KeyBoardPattern.Chinese;
            }

            // English-only keyboards disable the pinyin switch button, so the user cannot enter
            // pinyin later either.
            if (_isOnlyEnglish)
            {
                ChineseInput.IsEnabled = false;
            }
            _memoryLineOneActualWidth = MemoryRecordListOneLine.ActualWidth;
            Title = _keyboardTitle;
            CandidateList.ItemsSource = _candidates;
            // Order matters: the input box is set up and focused before the layout is painted, and
            // InitKeyBoardContent may disable ChineseInput and HandWriteInput again for password
            // mode.
            InitKeyBoardInput();
            InitKeyBoardContent();
            InitHandWriteContent();
            InitMemoryRecords();
        }

        /// <summary>
        /// 初始化界面实例,只提供基础功能，适用内部调用
        /// </summary>
        /// <param name="title"></param>
        /// <param name="currentValue"></param>
        /// <param name="isPassWord">是否一密码格式输入</param>
        public AlphabetKeyBoard(string title, string currentValue, bool isPassWord = false, bool isOnlyEnglish = false, KeyboardMemoryType memoryType = KeyboardMemoryType.None, System.Collections.IEnumerable recommendList = null)
            : this(false)
        {
            // No length limits are set here, so MaxLength stays 0 and the byte check stays off.
            _keyboardTitle = title;
            _currentValue = currentValue;
            _isPassWord = isPassWord;
            _isOnlyEnglish = isOnlyEnglish;
            _memoryType = memoryType;
            _recommendList = recommendList;
        }
        /// <summary>
        /// 初始化界面实例，适用外部调用
        /// </summary>
        /// <param name="title">输入框标题文字内容</param>
        /// <param name="currentValue">输入文字的信息</param>
        /// <param name="valueLength">能够容纳的最大字符/字节个数</param>
        /// <param name="isPassWord">密码类型输入框，false:文本类型输入框</param>
        /// <param name="isOnlyEnglish">只使用英文输入法</param>
        /// <param name="isBytesLength">true:valueLength表示输入的字符的个数，false:valueLength表示输入字符所占用的内存</param>
        public AlphabetKeyBoard(string title, string currentValue, int valueLength, bool isPassWord = false, bool isOnlyEnglish = false, bool isUseHand = true, bool isBytesLength = false, KeyboardMemoryType memoryType = KeyboardMemoryType.None, System.Collections.IEnumerable recommendList = null)
            : this(false)
        {
            // With isBytesLength true, valueLength caps the UTF-8 byte count of the text.
            // Otherwise it becomes the TextBox character limit; the other limit stays off in both
            // cases.
            _keyboardTitle = title;
            _currentValue = currentValue;
            _isPassWord = isPassWord;
            _isOnlyEnglish = isOnlyEnglish;
            // Can still be overridden later: InitHandWriteContent disables handwriting when the
            // culture is not installed, and password mode disables it in InitKeyBoardContent.
            HandWriteInput.IsEnabled = isUseHand;

            if (isBytesLength)
            {
                _maxBytesLength = valueLength;
            }
            else
            {
                _maxStringLength = valueLength;
            }
            _memoryType = memoryType;
            _recommendList = recommendList;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 初始化记录库
        /// </summary>
        /// <returns></returns>
        private List<XKeyboardMemoryDataVM> InitMemoryDataList()
        {
            // Builds the records that feed the history strip and list.
            List<XKeyboardMemoryDataVM> memoryRecords = new List<XKeyboardMemoryDataVM>();
            memoryRecords = memoryRecords.OrderByDescending(p => p.CreateDate).ToList();

            if (_recommendList != null)
            {
                System.Collections.IEnumerator ieRecommend = _recommendList.GetEnumerator();
                while (ieRecommend.MoveNext())
                {
                    XKeyboardMemoryDataVM recommendRecord = new XKeyboardMemoryDataVM() { MemoryValue = ieRecommend.Current.ToString() };
                    // Each recommended item is inserted at index 0, so the list ends up in reverse
                    // order. Recommendations ["a","b","c"] become ["c","b","a"].
                    memoryRecords.Insert(0, recommendRecord);
                }
            }

            return memoryRecords;
        }

        /// <summary>
        /// 加载用户历史记录
        /// </summary>
        private void InitMemoryRecords()
        {
            // The history controls stay in their XAML state when there are no records; they are
            // made visible only when at least one record exists.
            List<XKeyboardMemoryDataVM> memoryRecords = InitMemoryDataList();
            if (memoryRecords != null && memoryRecords.Count > 0)
            {
                MemoryDownList.Visibility = Visibility.Visible;
                MemoryOperation.Visibility = Visibility.Visible;
                _memoryRecordStrs = memoryRecords;
                InitMemoryRecordsOneLine();
            }
        }

        private void InitMemoryRecordsOneLine()
        {
            // The collapsed strip shows at most the first six records.
            List<XKeyboardMemoryDataVM> oneLineMemoryRecordStrs = _memoryRecordStrs.Take(6).ToList();
            List<CandidateItemInfo> memoryOneLine = new List<CandidateItemInfo>();
            foreach (XKeyboardMemoryDataVM reocrdTem in oneLineMemoryRecordStrs)
            {
                // Each slot gets an equal share of the strip width minus 50. A 650-wide strip
                // gives (650 − 50) / 6 = 100 per item.
                memoryOneLine.Add(new CandidateItemInfo() { Value = reocrdTem.MemoryValue, ItemWidth = (_memoryLineOneActualWidth - 50) / 6 });
            }
            MemoryRecordListOneLine.ItemsSource = memoryOneLine;
        }

        /// <summary>
        /// 将用户历史记录遍历在结果列表中
        /// </summary>
        private void InitMemoryRecordList()
        {
            // The source is detached before the backing collection is cleared and refilled, then
            // attached again, so the control takes the rebuilt collection in one step.
            MemoryRecordList.AllItemsSource = null;
            _memoryRecords.Clear();
            foreach (XKeyboardMemoryDataVM recordMem in _memoryRecordStrs)
            {
                _memoryRecords.Add(new CandidateItemInfo() { Value = recordMem.MemoryValue, MemoryRecordID = recordMem.ID });
            }
            MemoryRecordList.AllItemsSource = _memoryRecords;
        }

        /// <summary>
        /// 初始化输入框
        /// </summary>
        private void InitKeyBoardInput()
        {
            // In password mode the box shows one mask per character, so "abc" appears as "●●●".
            // The real text always goes to Result.
            string showText = string.Empty;
            // Cast of a bool field, with no effect on the value.
            if ((bool)_isPassWord && !string.IsNullOrEmpty(_currentValue))
            {
                for (int i = 0; i < _currentValue.Length; i++)
                {
                    showText += _replaceStr;
                }
            }
            else
            {
                showText = _currentValue;
            }
            // Result starts equal to the starting value in every mode. In password mode later
            // edits keep it in step; otherwise ConfirmButtonClick overwrites it from the box.
            Result = _currentValue;
            // These hooks route physical keys through the same insertion and deletion paths as the
            // on-screen buttons. LostFocus records the caret before a button click steals focus.
            KeyBoardInput.PreviewTextInput += InputPreviewTextInput;
            KeyBoardInput.PreviewKeyDown += InputPreviewKeyDown;
            KeyBoardInput.LostFocus += RecordKeyBoardInputStatus;
            KeyBoardInput.Text = showText;
            // A limit of 0 leaves the TextBox unlimited.
            KeyBoardInput.MaxLength = _maxStringLength;
            KeyBoardInput.Focus();

            // The whole starting value is selected, so the first key typed replaces it instead of
            // appending.
            KeyBoardInput.SelectAll();
        }

        void InputPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bool isHandled = false;
            // Only Backspace and Space are taken over; every other key keeps its default TextBox
            // handling.
            switch (e.Key)
            {
                // Backspace must go through SubtractInput so it can remove a pinyin letter from
                // the engine and keep Result in step in password mode.
                case Key.Back:
                    SubtractInput(null, null);
                    isHandled = true;
                    break;
                case Key.Space:
                    KeyBoardSpaceClick(null, null);
                    isHandled = true;
                    break;
                default:
                    break;
            }

            e.Handled = isHandled;
        }

        /// <summary>
        /// 键盘按键监听,在虚拟键盘下虽然监听到物理按键，但是没有执行输入操作。所以需要在这里监听
        /// </summary>
        void InputPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // In pinyin mode, a single letter or apostrophe goes to the engine; Enter always means
            // confirm. Any other text, including every key outside pinyin mode, is inserted
            // directly.
            if ((_keyBoardPattern == KeyBoardPattern.Chinese && _wordCheck.IsMatch(e.Text)) || e.Text == _enterSymbol)
            {
                switch (e.Text)
                {
                    case _enterSymbol:
                        ConfirmButtonClick(null, null);
                        break;
                    default:
                        // The regex allows one character only, so the first char is the whole key.
                        char imekey = e.Text.ToCharArray()[0];
                        IMEAddStringKey(imekey);
                        break;
                }
            }
            else
            {
                AddValueToKeyBoardInput(e.Text);
            }

            // Marked handled in every branch, so the TextBox never inserts text itself; every
            // change goes through this class's own paths, which keep Result and the limits in
            // force.
            e.Handled = true;
        }

        /// <summary>
        /// 初始化手写区域
        /// </summary>
        private void InitHandWriteContent()
        {
            // The user's saved handwriting culture wins; otherwise the first enabled culture from
            // system config is used.
            ExHandWriteCultureInfo handWriteCulture = UserConfig.Instance.HandWriteLanguageSelect;
            if (handWriteCulture == null)
            {
                handWriteCulture = SystemConfig.Instance.HandWriteCultures.FirstOrDefault(p => p.IsEnable == true);
            }

            // Handwriting stays enabled only when an installed input language matches the culture
            // and the recognizer accepts it.
            bool isInstalled = SwitchLanguage(handWriteCulture.CultureCode);

            if (isInstalled)
            {
                // The language button shows only the first character of the culture name.
                HandLanguage.Content = handWriteCulture.CultureName.Substring(0, 1);
            }
            else
            {
                // Handwriting is disabled when the culture is not installed or the recognizer
                // rejects it.
                HandWriteInput.IsEnabled = false;
            }
        }

        /// <summary>
        /// 记录输入框信息
        /// </summary>
        private void RecordKeyBoardInputStatus(object sender, RoutedEventArgs e)
        {
            // Runs on LostFocus and is also called by hand with null arguments after a
            // programmatic edit. Either way it replaces the snapshot that the next
            // RecoverKeyBoardInputStatus restores.
            _keyBoardIsLoseFocus = true;
            _keyBoardCursorIndex = KeyBoardInput.CaretIndex;
            _keyBoardSelectionStart = KeyBoardInput.SelectionStart;
            _keyBoardSelectionLength = KeyBoardInput.SelectionLength;
        }

        /// <summary>
        /// 恢复输入框焦点
        /// </summary>
        private void RecoverKeyBoardInputStatus()
        {
            // Only restores when a snapshot is pending, so repeated calls after one restore do not
            // move the caret again.
            if (_keyBoardIsLoseFocus)
            {
                KeyBoardInput.Focus();
                // The caret is set first and the selection after it, because setting CaretIndex
                // collapses any selection; this order keeps the saved selection.
                KeyBoardInput.CaretIndex = _keyBoardCursorIndex;
                KeyBoardInput.SelectionStart = _keyBoardSelectionStart;
                KeyBoardInput.SelectionLength = _keyBoardSelectionLength;
                _keyBoardIsLoseFocus = false;
            }
        }

        /// <summary>
        /// 把输入字符加入到输入框
        /// </summary>
        /// <param name="addValue"></param>
        private void AddValueToKeyBoardInput(string addValue)
        {
            // Focus and caret come back first, because the on-screen button that triggered the
            // call took focus and the insert index is read from the caret.
            RecoverKeyBoardInputStatus();
            int insertIndex = KeyBoardInput.CaretIndex;
            // Selected text is replaced. In pinyin mode this is how a committed candidate
            // overwrites the highlighted composition that IMEAddValueToKeyBoardInput left behind.
            if (!KeyBoardInput.SelectedText.Equals(string.Empty))
            {
                int removeLength = KeyBoardInput.SelectedText.Length;
                KeyBoardInput.Text = KeyBoardInput.Text.Remove(insertIndex, removeLength);
                // The masked box and Result have the same length and indices, so the same Remove
                // applied to both keeps them aligned.
                if (_isPassWord) Result = Result.Remove(insertIndex, removeLength);
            }
            // Character limit: when the box is full the input is dropped. Otherwise the new text
            // is cut to the space left; with MaxLength 10, 8 chars in the box and "abc" to add,
            // only "ab" goes in.
            if (!KeyBoardInput.MaxLength.Equals(0))
            {
                if (KeyBoardInput.Text.Length < KeyBoardInput.MaxLength)
                {
                    // Cutting here keeps a multi-character value, such as a committed phrase, from
                    // pushing the box past its limit.
                    int avilableLength = KeyBoardInput.MaxLength - KeyBoardInput.Text.Length;
                    if (addValue.Length > avilableLength)
                    { // 如果最大容易超过可用容易，先截取输入数据，避免概念和字节不匹配问题
                        addValue = addValue.Remove(avilableLength);
                    }
                }
                else
                {
                    return;
                }
            }

            // 如果添加内容大于最大输入限制数量,不允许输入
            if (_maxBytesLength != -1 && System.Text.Encoding.UTF8.GetBytes(KeyBoardInput.Text + addValue).Length > _maxBytesLength)
            {
                // The byte check covers the whole result. With a limit of 6, "ab" (2 bytes) plus
                // "中文" (6 bytes) is 8 bytes, so nothing is added and the caret stays where it was.
                KeyBoardInput.CaretIndex = insertIndex;
                return;
            }

            // Password mode inserts one mask per added character into the box and the real
            // characters into Result at the same index, then puts the caret after the masks.
            if ((bool)_isPassWord)
            {
                string showReplace = string.Empty;
                for (int i = 0; i < addValue.Length; i++)
                {
                    showReplace += "●";
                }
                KeyBoardInput.Text = KeyBoardInput.Text.Insert(insertIndex, showReplace);
                // A null Result is treated as empty so the first insert in password mode does not
                // fail.
                Result = (Result ?? string.Empty).Insert(insertIndex, addValue);
                KeyBoardInput.CaretIndex = insertIndex + showReplace.Length;
            }
            else
            {
                KeyBoardInput.Text = KeyBoardInput.Text.Insert(insertIndex, addValue);
                KeyBoardInput.CaretIndex = insertIndex + addValue.Length;
            }
        }

        /// <summary>
        /// Writes the engine's current composition into the box and leaves it selected. On the next
        /// refresh, or when a candidate is committed, that selection is replaced, so the box always
        /// shows only the latest composition. This path applies no length limits.
        /// </summary>
        private void IMEAddValueToKeyBoardInput(string addValue)
        {
            RecoverKeyBoardInputStatus();
            int insertIndex = KeyBoardInput.CaretIndex;
            if (!KeyBoardInput.SelectedText.Equals(string.Empty))
            {
                int removeLength = KeyBoardInput.SelectedText.Length;
                KeyBoardInput.Text = KeyBoardInput.Text.Remove(insertIndex, removeLength);
                if (_isPassWord) Result = Result.Remove(insertIndex, removeLength);
            }

            // Inserts at the caret after any old selection has been removed, then selects the new
            // run so it can be replaced later.
            KeyBoardInput.Text = KeyBoardInput.Text.Insert(insertIndex, addValue);
            KeyBoardInput.Select(insertIndex, addValue.Length);
        }

        /// <summary>
        /// 渲染虚拟键盘
        /// </summary>
        private void InitKeyBoardContent()
        {
            // Password mode turns off pinyin and handwriting, hides the clear button and shows the
            // show/hide toggle handled by CheckPassWordClick.
            if (_isPassWord)
            {
                ChineseInput.IsEnabled = false;
                HandWriteInput.IsEnabled = false;
                ClearButton.Visibility = Visibility.Collapsed;
                CheckPassWord.Visibility = Visibility.Visible;
            }
            LoadKeyBoardPattern();
        }

        private void LoadKeyBoardPattern()
        {
            // The lower-case table is the default for any pattern whose case below does not choose
            // another table.
            Dictionary<RowType, List<object>> contentValues = _lowerWord;
            gdCandidate.Visibility = Visibility.Visible;
            gdCompoundUnit.Visibility = Visibility.Collapsed;
            // The candidate strip is shown by default. The symbol pages swap it for the
            // compound-unit panel, except in handwriting mode, where the strip carries recognition
            // results.
            switch (_keyBoardPattern)
            {
                case KeyBoardPattern.Lower:
                    contentValues = _lowerWord;
                    break;
                case KeyBoardPattern.Capital:
                    contentValues = _capitalWord;
                    break;
                case KeyBoardPattern.Digital:
                    contentValues = _digitalWord;
                    break;
                case KeyBoardPattern.DigitalChinese:
                    break;
                case KeyBoardPattern.Symbol:
                    contentValues = _symbolWord;
                    if (!_keyBoardInHandWrite)
                    {
                        gdCandidate.Visibility = Visibility.Collapsed;
                        gdCompoundUnit.Visibility = Visibility.Visible;
                    }
                    break;
                case KeyBoardPattern.SymbolChinese:
                    if (!_keyBoardInHandWrite)
                    {
                        gdCandidate.Visibility = Visibility.Collapsed;
                        gdCompoundUnit.Visibility = Visibility.Visible;
                    }
                    break;
                case KeyBoardPattern.Chinese:
                    contentValues = _chineseWord;
                    break;
            }

            // All four rows are repainted on each pattern change, which also replaces temporary
            // button content such as the loading spinner set by ChangeChinesePatternStatus.
            LoadLineContent(contentValues, RowType.RowOne);
            LoadLineContent(contentValues, RowType.RowTwo);
            LoadLineContent(contentValues, RowType.RowThree);
            LoadLineContent(contentValues, RowType.RowFour);
        }

        /// <summary>
        /// 加载每行数据
        /// </summary>
        /// <param name="contentValues"></param>
        /// <param name="lineNumber"></param>
        private void LoadLineContent(Dictionary<RowType, List<object>> contentValues, RowType lineNumber)
        {
            List<object> btnContent;
            // Every RowType has an entry in each table, so the lookup fills btnContent.
            contentValues.TryGetValue(lineNumber, out btnContent);

            // Row one is the default; the switch picks the panel for the other rows.
            UIElementCollection uiCollection = LineOne.Children;
            switch (lineNumber)
            {
                case RowType.RowTwo:
                    uiCollection = LineTwo.Children;
                    break;
                case RowType.RowThree:
                    uiCollection = LineThree.Children;
                    break;
                case RowType.RowFour:
                    uiCollection = LineFour.Children;
                    break;
            }

            // Contents are assigned by position, so every child of the row must be a Button and
            // the table must have at least as many entries as the row has buttons.
            for (int i = 0; i < uiCollection.Count; i++)
            {
                (uiCollection[i] as Button).Content = btnContent[i];
            }
        }

        /// <summary>
        /// 切换输入模式
        /// </summary>
        /// <param name="orderPattern"></param>
        private void ChangePattern(KeyBoardPattern orderPattern)
        {
            // Stores the pinyin choice globally so that the next keyboard opened starts in the
            // same mode through OnLoaded.
            SystemStatusManager.Instance.IsChineseInputMethod = orderPattern == KeyBoardPattern.Chinese;
            _keyBoardPattern = orderPattern;
            LoadKeyBoardPattern();
        }

        /// <summary>
        /// 重置手写绘图区域
        /// </summary>
        private void HandWriteReset()
        {
            // Clears the ink, then the candidates. In handwriting mode RefreshCandidateList skips
            // the engine, so this just empties the strip and hides the expand button.
            HandWrite.Strokes.Clear();
            _candidateStrs.Clear();
            RefreshCandidateList();
        }

        /// <summary>
        /// 处理手写候选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandWriteCandidateCreated(object sender, List<string> e)
        {
            // Recognition results replace the whole candidate list, so the strip always matches
            // the latest strokes.
            _candidateStrs.Clear();
            _candidateStrs.AddRange(e);
            RefreshCandidateList();
        }

        /// <summary>
        /// 获取安装过的语言(输入法)
        /// </summary>
        /// <param name="cultureCode"></param>
        /// <returns></returns>
        private System.Globalization.CultureInfo GetInstallCultureCode(string cultureCode)
        {
            // Scans the installed input languages and returns the culture whose parent's IETF tag
            // equals the code; "en" matches an installed "en-US". The loop does not stop early, so
            // with several matches the last one is returned, and with none the result is null.
            System.Globalization.CultureInfo culture = null;
            System.Windows.Forms.InputLanguageCollection inputLanguage = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            for (int i = 0; i < inputLanguage.Count; i++)
            {
                if (inputLanguage[i].Culture.Parent.IetfLanguageTag == cultureCode)
                {
                    culture = inputLanguage[i].Culture;
                }
            }

            return culture;
        }

        /// <summary>
        /// 手写界面切换语言
        /// </summary>
        /// <param name="cultureCode">语言</param>
        /// <returns>是否支持此语言</returns>
        private bool SwitchLanguage(string cultureCode)
        {
            // Returns false when no installed language matches or when the recognizer throws while
            // switching, so InitHandWriteContent can disable handwriting.
            bool isInstalled = false;
            System.Globalization.CultureInfo culture = GetInstallCultureCode(cultureCode);
            if (culture != null)
            {
                try
                {
                    HandWrite.SwitchLanguage(culture);
                    isInstalled = true;
                }
                catch (Exception)
                {
                    isInstalled = false;
                }
            }

            return isInstalled;
        }

        private void CloseWindow(CloseButtonType closeButtonType)
        {
            // Cancel sets DialogResult false and Confirm sets it true; both then call WindowClosed
            // with this window.
            switch (closeButtonType)
            {
                case CloseButtonType.Cancel:
                    DialogResult = false;
                    WindowClosed(this, null);
                    break;
                case CloseButtonType.Confirm:
                    DialogResult = true;
                    WindowClosed(this, null);
                    break;
            }
        }
        #endregion


        #region refresh

        /// <summary>
        /// 主题切换时刷新墨迹颜色和键盘图标
        /// </summary>
        public override void SwitchTheme()
        {
            // Ink colour and icon tables are refreshed before the layout is repainted, so the
            // buttons get icons built from the new theme's resources.
            base.SwitchTheme();
            HandWrite.RefreshStrokeColor();
            // Icon sources are looked up once when an Image is created, so a theme change needs
            // new Image instances; RefreshKeyboardIcon rebuilds every table.
            RefreshKeyboardIcon();
            LoadKeyBoardPattern();
        }
        #endregion

        #region HistoryItem

        /// <summary>
        /// 展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoryExpand(object sender, RoutedEventArgs e)
        {
            // Toggles between full height with the scrollable history list, rebuilt on each
            // expand, and the 80-high collapsed bar with the one-line strip.
            if (!(ToolBlock.Height == BigBox.ActualHeight))
            {
                ToolBlock.Height = BigBox.ActualHeight;

                MemoryRecordListOneLine.Visibility = Visibility.Collapsed;
                MemoryRecordScroll.Visibility = Visibility.Visible;
                InitMemoryRecordList();
            }
            else
            {
                // Height of the collapsed tool bar holding the one-line history strip.
                ToolBlock.Height = 80;
                MemoryRecordListOneLine.Visibility = Visibility.Visible;
                MemoryRecordScroll.Visibility = Visibility.Collapsed;
            }
        }

        private void MemoryGoOperation(object sender, RoutedEventArgs e)
        {
            // Enters operation mode: the expand and operation buttons give way to close and
            // delete, and every history item is flagged as operable.
            MemoryDownList.Visibility = Visibility.Collapsed;
            MemoryOperation.Visibility = Visibility.Collapsed;
            MemoryOperationClose.Visibility = Visibility.Visible;
            MemoryOperationDelete.Visibility = Visibility.Visible;
            // The lambda always returns true, so All visits every item; it is used here only to
            // set IsOperation on each one.
            _memoryRecords.All(p => { p.IsOperation = true; return true; });
        }

        private void MemoryOutOperation(object sender, RoutedEventArgs e)
        {
            // With no records left the panel is toggled through MemoryExpand and the history
            // controls are hidden; otherwise they are shown again. Close and delete are hidden and
            // every item leaves operation mode either way.
            if (_memoryRecords.Count == 0)
            {
                MemoryExpand(null, null);
                MemoryDownList.Visibility = Visibility.Hidden;
                MemoryOperation.Visibility = Visibility.Hidden;
            }
            else
            {
                MemoryDownList.Visibility = Visibility.Visible;
                MemoryOperation.Visibility = Visibility.Visible;
            }
            MemoryOperationClose.Visibility = Visibility.Hidden;
            MemoryOperationDelete.Visibility = Visibility.Hidden;
            _memoryRecords.All(p => { p.IsOperation = false; return true; });
        }

        private async void MemoryDeleteAll(object sender, RoutedEventArgs e)
        {
            Configuration.LanguageResource res = Configuration.LanguageHelper.LanguageResource;

            // Acts only when at least one history item is selected. It then leaves operation mode
            // and rebuilds both the one-line strip and the full list from InitMemoryDataList.
            List<CandidateItemInfo> selectedInfos = _memoryRecords.Where((p) => p.IsSelected).ToList();
            if (selectedInfos != null && selectedInfos.Count > 0)
            {
                List<XKeyboardMemoryDataVM> xKeyboardMemories = InitMemoryDataList();
                if (xKeyboardMemories != null)
                {
                    MemoryOutOperation(null, null);
                    _memoryRecordStrs = xKeyboardMemories;
                    InitMemoryRecordsOneLine();
                    InitMemoryRecordList();
                }
            }
        }

        private void MemoryAdd(string result)
        {
            if (_memoryType != KeyboardMemoryType.None)
            {
                List<string> recommends = new List<string>();
                if (_recommendList != null)
                {
                    System.Collections.IEnumerator ieRecommend = _recommendList.GetEnumerator();
                    while (ieRecommend.MoveNext())
                    {
                        recommends.Add(ieRecommend.Current.ToString());
                    }
                }
            }
        }

        private void SelectMemoryRecord(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The sender is the Grid template of a history row, and its DataContext is the bound
            // item; a click flips that item's selection.
            CandidateItemInfo itemInfo = (sender as System.Windows.Controls.Grid).DataContext as CandidateItemInfo;
            itemInfo.IsSelected = !itemInfo.IsSelected;
        }
        #endregion

        #region event mothod

        /// <summary>
        /// 空格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyBoardSpaceClick(object sender, RoutedEventArgs e)
        {
            // In pinyin keyboard mode, space commits the first candidate, or inserts a plain space
            // when there is none, then clears the engine. In every other mode, including
            // handwriting, it inserts a space.
            if (_keyBoardPattern == KeyBoardPattern.Chinese && !_keyBoardInHandWrite)
            {
                string spaceS = string.Empty;
                if (_candidates.Count > 0)
                {
                    // The first candidate replaces the highlighted composition, because
                    // AddValueToKeyBoardInput overwrites selected text.
                    spaceS = _candidates[0].Value;
                }
                else
                {
                    spaceS = _spaceStr;
                }

                // The commit comes before IMEReset, so the reset's refresh runs once the candidate
                // is already in the box.
                AddValueToKeyBoardInput(spaceS);
                IMEReset();
            }
            else
            {
                AddValueToKeyBoardInput(_spaceStr);
            }
            // Puts the caret back after the button click took focus.
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 大小写切换事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleCase(object sender, RoutedEventArgs e)
        {
            object content = (sender as Button).Content;
            // An Image key is the shift key, which only switches between lower and capital case;
            // in pinyin and other modes it does nothing. A text key "#+=" or "123" switches
            // between the symbol and digit pages.
            if (content.GetType() == typeof(Image))
            {
                if (_keyBoardPattern == KeyBoardPattern.Capital)
                {
                    ChangePattern(KeyBoardPattern.Lower);
                }
                else if (_keyBoardPattern == KeyBoardPattern.Lower)
                {
                    ChangePattern(KeyBoardPattern.Capital);
                }
            }
            else if (content.GetType() == typeof(string))
            {
                switch (content.ToString())
                {
                    case _symbolKeyboard:
                        ChangePattern(KeyBoardPattern.Symbol);
                        break;
                    case _digitalKeyboard:
                        ChangePattern(KeyBoardPattern.Digital);
                        break;
                    default:
                        break;
                }
            }
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 输入普通文字类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CharacterKeyClick(object sender, RoutedEventArgs e)
        {
            var br = sender as Button;
            object content = br.Content;
            // Only text keys type; icon keys are handled by their own handlers.
            if (content.GetType() == typeof(string))
            {
                // In pinyin mode the key's single character goes to the engine instead of the box.
                if (_keyBoardPattern == KeyBoardPattern.Chinese)
                {
                    IMEAddStringKey(content.ToString().ToCharArray()[0]);
                }
                else if (_keyBoardMainPattern == KeyBoardPattern.Chinese)
                {
                    // On a digit or symbol page opened from pinyin, the pending first candidate is
                    // committed together with the key. With composition "ni" and "1" pressed, the
                    // first candidate plus "1" is inserted and the engine cleared.
                    string word = string.Empty;
                    if (_candidates.Count > 0)
                    {
                        word = _candidates[0].Value;
                    }
                    word += content.ToString();

                    // When there is no candidate, only the key text is inserted.
                    AddValueToKeyBoardInput(word);
                    IMEReset();
                }
                else
                {
                    AddValueToKeyBoardInput(content.ToString());
                }
            }
        }

        /// <summary>
        /// 切换中英输入开关
        /// </summary>
        /// <param name="sender"></param>
        private async void ChangeChinesePatternStatus(object sender, RoutedEventArgs e)
        {
            // Switching into pinyin shows a spinner on the pressed button while the engine loads
            // on a worker thread. Switching out clears the composition and returns to lower case.
            if (_keyBoardPattern != KeyBoardPattern.Chinese)
            {
                Button btn = sender as Button;
                ProgressBar loadPB = new ProgressBar
                {
                    Style = (Style)FindResource("MaterialDesignCircularProgressBar"),
                    Value = 0,
                    IsIndeterminate = true,
                    Width = 60,
                    Height = 60,
                };
                // Temporary content only; ChangePattern repaints the button rows after loading.
                btn.Content = loadPB;

                // InitIME runs off the UI thread, and the await resumes on the UI thread before
                // the pattern changes.
                await Task.Run(() =>
                {
                    InitIME();
                });

                // The pattern becomes Chinese only after a context exists, so keys pressed from
                // then on use the direct path in IMEAddStringKey.
                ChangePattern(KeyBoardPattern.Chinese);
            }
            else
            {
                // The composition is cleared while still in pinyin, so the refresh removes the
                // highlighted run from the box before the layout changes.
                IMEReset();
                ChangePattern(KeyBoardPattern.Lower);
            }
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 切换候选区域的展开状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CandidateShowManager(object sender, RoutedEventArgs e)
        {
            // Folds the key area or handwriting area away so the candidate list can scroll through
            // all entries, or brings it back with scrolling disabled.
            if (_keyBoardInHandWrite)
            {
                if (HandWriteArea.Visibility == Visibility.Collapsed)
                {
                    HandWriteArea.Visibility = Visibility.Visible;
                    CandidateAreaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    HandWriteArea.Visibility = Visibility.Collapsed;
                    CandidateAreaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
            }
            else
            {
                if (KeyArea.Visibility == Visibility.Collapsed)
                {
                    KeyArea.Visibility = Visibility.Visible;
                    CandidateAreaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    KeyArea.Visibility = Visibility.Collapsed;
                    CandidateAreaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
            }

            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 删除字符
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubtractInput(object sender, RoutedEventArgs? e)
        {
            // While the engine holds composition letters, Backspace goes to the engine as '\b',
            // and the refresh shows the shortened composition. Otherwise the box itself is edited.
            if (_keyBoardPattern == KeyBoardPattern.Chinese && ImeGetInputStringLength(_imeContent) != 0)
            {
                // The engine receives Backspace as the '\b' character through the same key path as
                // letters.
                IMEAddStringKey('\b');
            }
            else
            {
                int removeIndex = KeyBoardInput.CaretIndex;
                // With no selection, the character left of the caret is removed; at index 0
                // nothing changes.
                if (KeyBoardInput.SelectedText.Equals(string.Empty) && !KeyBoardInput.Text.Equals(string.Empty))
                {
                    if (removeIndex > 0)
                    {
                        KeyBoardInput.Text = KeyBoardInput.Text.Remove(removeIndex - 1, 1);
                        // Result is edited at the same index to stay aligned with the masked box.
                        if (_isPassWord) Result = Result.Remove(removeIndex - 1, 1);
                        KeyBoardInput.CaretIndex = removeIndex - 1;
                    }
                }
                else if (!KeyBoardInput.SelectedText.Equals(string.Empty))
                {
                    // With a selection, the selected run is removed from the caret index and the
                    // caret stays there.
                    int removeLength = KeyBoardInput.SelectedText.Length;
                    KeyBoardInput.Text = KeyBoardInput.Text.Remove(removeIndex, removeLength);
                    if (_isPassWord) Result = Result.Remove(removeIndex, removeLength);
                    KeyBoardInput.CaretIndex = removeIndex;
                }
            }
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 候选按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CandidateButtonClick(object sender, RoutedEventArgs e)
        {
            // Each candidate button's DataContext is the bound item, whose ValueIndex is its
            // position in the source list.
            CandidateItemInfo itemInfo = (sender as Button).DataContext as CandidateItemInfo;
            // Cleared first, so the strip is empty unless a later refresh refills it.
            _candidateStrs.Clear();

            // The engine is asked to select only outside handwriting; the && keeps
            // ImeSelectCandidate from being called in handwriting mode.
            if (!_keyBoardInHandWrite && ImeSelectCandidate(_imeContent, itemInfo.ValueIndex, _candidateCount))
            {
                // The committed text is read from the engine and replaces the highlighted
                // composition in the box.
                string? imcSelectResultStr = Marshal.PtrToStringUni(ImeGetResultString(_imeContent));
                AddValueToKeyBoardInput(imcSelectResultStr);
                // The caret after the commit is saved, so the refresh from IMEReset restores it
                // there rather than an older saved position.
                RecordKeyBoardInputStatus(null, null);

                IMEReset();
                // The key area comes back in case CandidateShowManager had folded it away to show
                // all candidates.
                KeyArea.Visibility = Visibility.Visible;
                CandidateAreaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            else if (_keyBoardInHandWrite)
            {
                // In handwriting mode the item's text is inserted directly, the writing area is
                // shown again, and the strokes are cleared ready for the next character.
                AddValueToKeyBoardInput(itemInfo.Value);
                if (HandWriteArea.Visibility == Visibility.Collapsed)
                {
                    HandWriteArea.Visibility = Visibility.Visible;
                }
                RecordKeyBoardInputStatus(null, null);

                // HandWriteReset also empties the candidate strip.
                HandWriteReset();
            }
            else
            {
                // When the engine refuses the selection, the strip is rebuilt from the engine's
                // current state.
                RefreshCandidateList();
            }

            RecoverKeyBoardInputStatus();
        }

        private void MemoryRecordButtonClick(object sender, RoutedEventArgs e)
        {
            // Inserts the history entry at the caret like typed text, so the length limits and
            // password masking apply.
            CandidateItemInfo itemInfo = (sender as Button).DataContext as CandidateItemInfo;

            AddValueToKeyBoardInput(itemInfo.Value);

            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 切换事件按钮监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoSubKeyBoard(object sender, RoutedEventArgs e)
        {
            string content = (sender as Button).Content.ToString();
            switch (content)
            {
                // "#12" remembers the current layout, including pinyin, before opening the digit
                // page.
                case _symbolDigitalKeyboard:
                    _keyBoardMainPattern = _keyBoardPattern;
                    ChangePattern(KeyBoardPattern.Digital);
                    break;
                case _wordKeyboard:
                    // "abc" returns to the remembered layout, and only then resets the memory to
                    // lower case.
                    ChangePattern(_keyBoardMainPattern);
                    _keyBoardMainPattern = KeyBoardPattern.Lower;
                    break;
            }
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 清除输入框信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EmptyKeyBoardInput(object sender, RoutedEventArgs e)
        {
            // Clears only the box text. In pinyin mode the engine composition is dropped too, so
            // the refresh does not write it back.
            KeyBoardInput.Text = string.Empty;
            if (_keyBoardPattern == KeyBoardPattern.Chinese)
            {
                IMEReset();
            }
            RecoverKeyBoardInputStatus();
        }

        /// <summary>
        /// 保存虚拟键盘界面数据，并退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            // In pinyin keyboard mode with a pending composition, confirm does not close. It keeps
            // the composition letters as typed text, moves the caret to the end and clears the
            // engine; a second confirm then closes.
            if (!_keyBoardInHandWrite && _keyBoardPattern == KeyBoardPattern.Chinese)
            {
                // The engine's composition is already in the box as the selected run placed by
                // IMEAddValueToKeyBoardInput.
                IntPtr imcComResultPtr = ImeGetComposeString(_imeContent);

                string? imcComResultStr = Marshal.PtrToStringUni(imcComResultPtr);
                // Only a composition that is not empty takes this path; otherwise confirm closes
                // as normal.
                if (!string.IsNullOrEmpty(imcComResultStr))
                {
                    // 如果添加内容大于最大输入限制数量,不允许输入
                    if (!KeyBoardInput.MaxLength.Equals(0) && KeyBoardInput.Text.Length > KeyBoardInput.MaxLength)
                    {
                        return;
                    }

                    // 如果添加内容大于最大输入限制数量,不允许输入
                    if (_maxBytesLength != -1 && Encoding.UTF8.GetBytes(KeyBoardInput.Text).Length > _maxBytesLength)
                    {
                        return;
                    }

                    // Selection is dropped and the caret moved to the end, so the composition run
                    // becomes ordinary text.
                    KeyBoardInput.Select(KeyBoardInput.Text.Length, 0);
                    KeyBoardInput.CaretIndex = KeyBoardInput.Text.Length;

                    // The end position is saved before IMEReset, so the refresh's restore step
                    // puts the caret there and does not re-select an earlier run.
                    RecordKeyBoardInputStatus(null, null);

                    IMEReset();
                    return;
                }
            }
            // Password mode has kept Result in step with each edit; otherwise the box text is the
            // result.
            if (!(bool)_isPassWord)
            {
                Result = KeyBoardInput.Text;
            }
            // Runs before the window closes, with the final Result.
            MemoryAdd(Result);
            CloseWindow(CloseButtonType.Confirm);
        }

        /// <summary>
        /// 删除绘制的轨迹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EraseTrackClick(object sender, RoutedEventArgs e)
        {
            HandWriteReset();
        }

        /// <summary>
        /// 回到输入状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoMainInput(object sender, RoutedEventArgs e)
        {
            // Leaves handwriting. The strokes and candidates are cleared while the handwriting
            // flag is still true, so that refresh skips the IME engine.
            ToolBlock.Visibility = Visibility.Visible;
            HandWriteArea.Visibility = Visibility.Collapsed;
            KeyArea.Visibility = Visibility.Visible;

            // Clears the leftover strokes and recognition candidates before the flag is reset.
            EraseTrackClick(null, null);

            _keyBoardInHandWrite = false;

            // The symbol pages get their compound-unit panel back after being in handwriting mode.
            if (_keyBoardPattern == KeyBoardPattern.Symbol || _keyBoardPattern == KeyBoardPattern.SymbolChinese)
            {
                gdCandidate.Visibility = Visibility.Collapsed;
                gdCompoundUnit.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 切换到手写输入状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoHandWriteInput(object sender, RoutedEventArgs e)
        {
            // In pinyin mode the caret is saved and the pending composition dropped before
            // handwriting takes over the candidate strip.
            if (_keyBoardPattern == KeyBoardPattern.Chinese)
            {
                RecordKeyBoardInputStatus(null, null);
                IMEReset();
            }

            // Set before the area swap; from here on the candidate strip shows handwriting results
            // only.
            _keyBoardInHandWrite = true;

            ToolBlock.Visibility = Visibility.Collapsed;
            KeyArea.Visibility = Visibility.Collapsed;
            HandWriteArea.Visibility = Visibility.Visible;

            // On the symbol pages the candidate strip replaces the compound-unit panel, so
            // recognition results have a place to show.
            if (_keyBoardPattern == KeyBoardPattern.Symbol || _keyBoardPattern == KeyBoardPattern.SymbolChinese)
            {
                gdCandidate.Visibility = Visibility.Visible;
                gdCompoundUnit.Visibility = Visibility.Collapsed;
            }
        }

        private void SelectHandLanguage(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 切换密码的显示与隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckPassWordClick(object sender, RoutedEventArgs e)
        {
            // Unmasking shows Result as plain text and clears the password flag, so later edits
            // change only the box. Masking copies the box back into Result first, keeping edits
            // made while visible.
            if ((bool)_isPassWord)
            {
                KeyBoardInput.Text = Result;
                KeyBoardInput.CaretIndex = Result.Length;
                // While unmasked, edits are not mirrored into Result; the copy in the other branch
                // covers them.
                _isPassWord = false;

                Button btn = sender as Button;
                Image img = new Image
                {
                    Width = 40,
                    Height = 40,
                    Source = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("password_display_iconDrawingImage")
                };
                btn.Content = img;
            }
            else
            {
                // The visible text becomes the real value before it is replaced by masks.
                Result = KeyBoardInput.Text;

                string showText = string.Empty;
                for (int i = 0; i < Result.Length; i++)
                {
                    showText += "●";
                }
                KeyBoardInput.Text = showText;

                KeyBoardInput.CaretIndex = showText.Length;

                _isPassWord = true;

                Button btn = sender as Button;
                Image img = new Image { Width = 40, Height = 40, Source = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("password_hide_iconDrawingImage") };
                btn.Content = img;
            }
        }

        /// <summary>
        /// 退出窗体操作,并关闭输入法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseCancle(object sender, MouseButtonEventArgs e)
        {
            // 退出窗体按键声音
            if (UserConfig.Instance.IsEnableButtonTone) SoundHelper.PlayKeyTone();
            // Closes with DialogResult false, leaving Result as it was.
            CloseWindow(CloseButtonType.Cancel);
        }

        #endregion

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled stops WPF from shifting the window when a touch scroll
            // hits the end of its range.
            e.Handled = true;
        }

        /// <summary>
        /// 初始化输入法
        /// </summary>
        private void InitIME()
        {
            // Runs on a worker thread in both callers. The library root is set before resources
            // load, and the context is created last, so a non-zero _imeContent means setup has
            // finished.
            string imePath = GetIMEPath();
            imePath = System.Uri.UnescapeDataString(imePath);

            // The path is passed as a char array.
            ImeSetWordLibraryRootDirectory(imePath.ToCharArray());
            ImeLoadResources();
            _imeContent = ImeCreateContext();
        }

        private string GetIMEPath()
        {
            // Stays empty when ImeCore.dll is not found in resources\ime three levels above the
            // application base directory.
            string imePath = string.Empty;

            // Joins the base directory, the relative resources\ime folder and the DLL name.
            var imeFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\resources\ime",
                "ImeCore.dll");

            // Only the folder path is returned, and only after the DLL is found in it.
            if (System.IO.File.Exists(imeFile))
                imePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..\resources\ime");

            return imePath;
        }

        /// <summary>
        /// The engine context is created lazily on a worker thread the first time a key arrives
        /// while it is still zero. This happens when OnLoaded starts in pinyin mode without going
        /// through ChangeChinesePatternStatus. Keys are then processed one after another, in order,
        /// on the UI thread.
        /// </summary>
        private async void IMEAddStringKey(char key)
        {
            // Before the context exists, and for as long as a queued key task is stored, keys are
            // chained instead of run directly. _imeKeyTask is never set back to null, so once this
            // path is used every later key goes through the chain.
            if (_imeContent == IntPtr.Zero || _imeKeyTask != null)
            {
                // The first key starts InitIME on a worker thread; later keys wait on the previous
                // key's continuation, which keeps them in order.
                Task pending = _imeKeyTask ?? Task.Run(() =>
                {
                    InitIME();
                });
                // The continuation runs on the UI thread's context, captured here because this
                // handler is entered from UI events, so it can touch the text box. Each new
                // continuation becomes the task the next key waits on.
                _imeKeyTask = pending.ContinueWith(_ =>
                {
                    ImeProcessKeyEx(_imeContent, (uint)0, 0, key);
                    RefreshCandidateList();
                }, TaskScheduler.FromCurrentSynchronizationContext());
                await _imeKeyTask;
                return;
            }

            // With a context ready and nothing queued, the key is processed at once and the
            // candidates are refreshed.
            ImeProcessKeyEx(_imeContent, (uint)0, 0, key);
            RefreshCandidateList();
        }

        /// <summary>
        /// Clears the engine state. The refresh then writes the now-empty composition over any
        /// highlighted run and empties the strip.
        /// </summary>
        private void IMEReset()
        {
            ImeResetContext(_imeContent);
            RefreshCandidateList();
        }

        private void ImeCandidate()
        {
            _candidateStrs.Clear();
            // Each candidate is read into a 33-char buffer with 32 passed as the size, then cut at
            // the first '\0'. That cut also drops anything left in the reused buffer from a longer
            // earlier candidate.
            char[] candidate = new char[33];
            int candidateCount = ImeGetCandidateCount(_imeContent);
            // Reads at most _candidateCount (100) candidates, even if the engine has more.
            for (int i = 0; i < _candidateCount && i < candidateCount; i++)
            {
                ImeGetCandidateString(_imeContent, i, candidate, 32);
                string cadidateStr = new string(candidate);
                _candidateStrs.Add(cadidateStr.Substring(0, cadidateStr.IndexOf(_candidateRemoverSymbol)));
            }
        }

        /// <summary>
        /// Signature used to queue RefreshStandardCandidateList through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void RefreshStandardCandidateListDelegate(List<string> candidateStrs);

        private void RefreshCandidateList()
        {
            // The engine is consulted in pinyin mode or on a digit or symbol page opened from
            // pinyin, but never in handwriting mode, where _candidateStrs already holds
            // recognition results.
            if (!_keyBoardInHandWrite && (_keyBoardPattern == KeyBoardPattern.Chinese || _keyBoardMainPattern == KeyBoardPattern.Chinese))
            {
                IntPtr imcComResultPtr = ImeGetComposeString(_imeContent);
                string? imcComResultStr = Marshal.PtrToStringUni(imcComResultPtr); // 可能为空
                if (imcComResultStr != null)
                {
                    // Replaces the previous highlighted composition with the current one. A null
                    // string is skipped, so the box keeps its old selection.
                    IMEAddValueToKeyBoardInput(imcComResultStr);
                }
                ImeCandidate();
            }

            // The bound collection is emptied on every refresh; items are added back in batches by
            // RefreshStandardCandidateList.
            _candidates.Clear();
            if (_candidateStrs.Count == 0)
            {
                CandidateShowManagerButton.Visibility = Visibility.Hidden;
            }
            else
            {
                CandidateShowManagerButton.Visibility = Visibility.Visible;
                // Loading runs at Background priority, so input stays responsive. The shared list
                // itself is passed, so the callback sees whatever _candidateStrs holds when it
                // runs.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new RefreshStandardCandidateListDelegate(RefreshStandardCandidateList), _candidateStrs);
            }
        }

        private void RefreshStandardCandidateList(List<string> candidateStrs)
        {
            // One width unit is a tenth of the list width minus 50; a 550-wide list gives 50.
            double countItemHeight = (CandidateList.ActualWidth - 50) / 10;

            int forNum = candidateStrs.Count;
            // Each pass adds at most _candidatePreviewLoad items after those already shown. With
            // 35 candidates the passes add 10, 10, 10 and then 5, and the last pass needs no
            // further scheduling.
            if ((candidateStrs.Count - CandidateList.Items.Count) > _candidatePreviewLoad)
            {
                forNum = _candidatePreviewLoad + CandidateList.Items.Count;
            }

            for (int i = CandidateList.Items.Count; i < forNum; i++)
            {
                // An empty candidate gets no item; ValueIndex keeps the source index, so the
                // engine is still asked for the right candidate when one is picked.
                if (!candidateStrs[i].Equals(string.Empty))
                {
                    // Integer division makes the width grow in steps of four characters: lengths
                    // 1–3 give one unit, and 4–7 give two units (100 with a 50 unit).
                    double pixWidth = candidateStrs[i].Length / 4;
                    double itemWidth = (int)(pixWidth + 1) * countItemHeight;
                    _candidates.Add(
                        new CandidateItemInfo()
                        {
                            Value = candidateStrs[i],
                            ValueIndex = i,
                            ItemWidth = itemWidth
                        }
                    );
                }
            }

            // Another pass is queued while fewer items are shown than there are candidates.
            if (candidateStrs.Count > CandidateList.Items.Count)
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new RefreshStandardCandidateListDelegate(RefreshStandardCandidateList), _candidateStrs);
        }


        #region 主题切换刷新键盘图标

        /// <summary>
        /// Rebuilds every layout table with new Image instances so their sources are looked up from
        /// the current theme's resources; the texts match the field initializers.
        /// </summary>
        private void RefreshKeyboardIcon()
        {
            _lowerWord = new Dictionary<RowType, List<object>>
        {
            {RowType.RowOne,new List<object>(){"q","w","e","r","t","y","u","i","o","p",new Image{Width=40, Height=40, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
            {RowType.RowTwo,new List<object>(){"a","s","d","f","g","h","j","k","l",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
            {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")},
                "z","x","c","v","b","n","m",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
            {RowType.RowFour,new List<object>(){_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _capitalWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"Q","W","E","R","T","Y","U","I","O","P",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")}  } },
             {RowType.RowTwo,new List<object>(){"A","S","D","F","G","H","J","K","L",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")}, "Z","X","C","V","B","N","M",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
            {RowType.RowFour,new List<object>(){_symbolDigitalKeyboard,new Image{Width=60, Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _chineseWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"q","w","e","r","t","y","u","i","o","p",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"a","s","d","f","g","h","j","k","l",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")}, "z","x","c","v","b","n","m",",",".",new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_upDrawingImage")} } },
             {RowType.RowFour,new List<object>(){ _symbolDigitalKeyboard, _chineseShow,new Image{Width=60, Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ", _symbolDigitalKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _digitalWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne,new List<object>(){"1","2","3","4","5","6","7","8","9","0",new Image{Width=40,Height=40, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"-","+","*","/","(",")","=","\"","'",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_symbolKeyboard,"°",":",",","?","!",".","_","Ω","℃",_symbolKeyboard} },
            {RowType.RowFour,new List<object>(){_wordKeyboard,new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
            ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _digitalWordChinese = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne,new List<object>(){"1","2","3","4","5","6","7","8","9","0",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"-","+","*","/","（","）","=","“”","‘’",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_symbolKeyboard,"°","：","，","？","！","。","——","Ω","℃",_symbolKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard, new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _symbolWord = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"[","]","{","}","#","%","^","·","…","@",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){ ";","\\","|","~","<",">","$","&","`",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_digitalKeyboard,"°",":",",","?","!",".","_","+","=",_digitalKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard,new Image{Width=60, Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };

            _symbolWordChinese = new Dictionary<RowType, List<object>>
        {
             {RowType.RowOne, new List<object>(){"[","]","{","}","#","%","^","·","……","@",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_deleteDrawingImage")} } },
             {RowType.RowTwo,new List<object>(){"；","、","|","~","《","》","$","&","`",new Image{Width=40,Height=40,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_handwritingDrawingImage")} } },
             {RowType.RowThree,new List<object>(){_digitalKeyboard,"°","：","，","？","！","。","——","+","=",_digitalKeyboard} },
             {RowType.RowFour,new List<object>(){_wordKeyboard, new Image{Width=60,Height=60, Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_languageDrawingImage")}
             ,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_voiceDrawingImage")}, " ",_wordKeyboard,new Image{Width=60,Height=60,Source= (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("keyboard_Enter2_DrawingImage")} } }
        };
        }
        #endregion
    }

    #region helper class

    public partial class AlphabetKeyBoard
    {
        /// <summary>
        /// 关闭窗口的按钮类型
        /// </summary>
        private enum CloseButtonType
        {
            /// <summary>
            /// 点击“X”按钮
            /// </summary>
            Cancel,
            /// <summary>
            /// 点击"确定"按钮
            /// </summary>
            Confirm
        }
        /// <summary>
        /// Row model shared by the candidate strip and both history views; each property raises
        /// change notification through SetProperty, so bound templates update when handlers change
        /// a flag.
        /// </summary>
        public class CandidateItemInfo : ObservableObject
        {
            private string _MemoryRecordID;

            /// <summary>
            /// 历史记录ID
            /// </summary>
            public string MemoryRecordID
            {
                get { return _MemoryRecordID; }
                // SetProperty raises PropertyChanged only when the value actually changes.
                set { SetProperty(ref _MemoryRecordID, value); }
            }

            private string _Value;

            /// <summary>
            /// 候选字符
            /// </summary>
            public string Value
            {
                get { return _Value; }
                set { SetProperty(ref _Value, value); }
            }

            private double _ItemWidth;

            /// <summary>
            /// 候选字符宽度
            /// </summary>
            public double ItemWidth
            {
                get { return _ItemWidth; }
                set { SetProperty(ref _ItemWidth, value); }
            }

            private int _ValueIndex;

            /// <summary>
            /// 候选索引
            /// </summary>
            public int ValueIndex
            {
                get { return _ValueIndex; }
                set { SetProperty(ref _ValueIndex, value); }
            }

            private bool _IsSelected;

            /// <summary>
            /// 历史记录是否选中
            /// </summary>
            public bool IsSelected
            {
                get { return _IsSelected; }
                set { SetProperty(ref _IsSelected, value); }
            }

            private bool _IsOperation;
            /// <summary>
            /// 操作模式
            /// </summary>
            public bool IsOperation
            {
                get { return _IsOperation; }
                set { SetProperty(ref _IsOperation, value); }
            }
        }

        /// <summary>
        /// 键盘模式
        /// </summary>
        private enum KeyBoardPattern
        {
            /// <summary>
            /// The numeric values are not in declaration order; this file only names and compares
            /// them and never converts them to numbers.
            /// </summary>
            Lower = 0,
            Capital = 1,
            Digital = 2,
            DigitalChinese = 5,
            Symbol = 3,
            SymbolChinese = 6,
            Chinese = 4
        }

        /// <summary>
        /// Keys into the layout tables; LoadLineContent also maps them to the LineOne to LineFour
        /// panels.
        /// </summary>
        private enum RowType
        {
            RowOne,
            RowTwo,
            RowThree,
            RowFour
        }
    }

    #endregion
}
