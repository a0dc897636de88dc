/*
 * Hosts handwriting input on an InkCanvas and turns the collected strokes into recognition
 * candidates. EndInit applies the StrokeColor and FontSize dependency properties to the default
 * drawing attributes and keeps the built-in dynamic renderer so SwitchLanguage can restore it.
 * Each collected stroke starts a background task that waits half a second. If no further stroke
 * arrived in that time, it runs recognition on the UI thread. GetCandidate serialises the strokes,
 * recognises them with the Microsoft.Ink recognizer context and raises OnCandidateCreated with the
 * non-empty alternates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using Media = System.Windows.Media;
using Microsoft.Ink;
using System.Windows.Forms;

namespace Framework
{
    /// <summary>
    /// 華丽的手写画布控件
    /// </summary>
    public class HandWriteCanvas : InkCanvas
    {
        /// <summary>
        /// 筆畫顏色
        /// </summary>
        public Media.Brush StrokeColor
        {
            get { return (Media.Brush)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        /// <summary>
        /// 筆畫顏色屬性
        /// </summary>
        public static readonly DependencyProperty StrokeColorProperty =
            System.Windows.DependencyProperty.Register("StrokeColor", typeof(Media.Brush), typeof(HandWriteCanvas), new PropertyMetadata(System.Windows.Media.Brushes.White));

        /// <summary>
        /// 筆畫的大小
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// 筆畫的大小屬性
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            System.Windows.DependencyProperty.Register("FontSize", typeof(double), typeof(HandWriteCanvas), new PropertyMetadata(12.0));
        const string _chineseSignal = "zh-";//中文简体用 "zh-Hans" | 中文繁体用 "zh-Hant"
        /// <summary>
        /// 识别任务
        /// </summary>
        private System.Threading.Tasks.Task _identifyTask = null;

        /// <summary>
        /// 识别任务取消令牌
        /// </summary>
        private CancellationTokenSource _identifyCancelTokenSource = new CancellationTokenSource();


        /// <summary>
        /// 筆畫數量
        /// </summary>
        int _handWriteCount = 0;
        /// <summary>
        /// 候选词列表
        /// </summary>
        private List<string> _condidateList;

        /// <summary>
        /// 是否手写语言是否中文
        /// </summary>
        bool _isChinese = false;

        /// <summary>
        /// 默认动态渲染器
        /// </summary>
        System.Windows.Input.StylusPlugIns.DynamicRenderer _defaultDR = new System.Windows.Input.StylusPlugIns.DynamicRenderer();
        /// <summary>
        /// 筆畫寬度
        /// </summary>
        double _defaultDRAWidth = 0d;
        /// <summary>
        /// 筆畫高度
        /// </summary>
        double _defaultDRAHeight = 0d;

        /// <summary>
        /// 初始化HandWriteCanvas类的新示例
        /// </summary>
        public HandWriteCanvas()
        {
            _condidateList = new List<string>();
            
        }

        /// <summary>
        /// 初始化完成
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            //華麗控件設置屬性
            base.DefaultDrawingAttributes.Color = (Media.Color)Media.ColorConverter.ConvertFromString(StrokeColor.ToString());
            // Keeps the renderer in place after initialisation so that SwitchLanguage can put it
            // back.
            _defaultDR = base.DynamicRenderer;
            _defaultDRAHeight = base.DefaultDrawingAttributes.Height;
            _defaultDRAWidth = base.DefaultDrawingAttributes.Width;
            base.DefaultDrawingAttributes.Width = FontSize;
            base.DefaultDrawingAttributes.Height = FontSize;
        }

        /// <summary>
        /// 候选词发生变化时触发此事件
        /// </summary>
        public event EventHandler<List<string>> OnCandidateCreated;

        /// <summary>
        /// 筆畫收集完成时被调用
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStrokeCollected(InkCanvasStrokeCollectedEventArgs e)
        {
            //筆畫數量增加
            _handWriteCount++;

            // Cancels the current token source before it is replaced below. GetCandidate polls
            // whichever source the field holds at the time while it copies alternates.
            if (_identifyTask != null)
            {
                _identifyCancelTokenSource.Cancel();
            }

            _identifyTask = new System.Threading.Tasks.Task(delegate
            {
                // The count snapshot debounces recognition. If stroke 3 starts this task and
                // stroke 4 arrives during the 500 ms sleep, the counts no longer match and only
                // the later task recognises.
                int count = _handWriteCount;
                // 延迟时间
                Thread.Sleep(500);
                if (count == _handWriteCount)
                {
                    // Recognition reads the canvas Strokes, so it is marshalled to the UI thread
                    // that owns them.
                    Dispatcher.Invoke(delegate
                    {
                        GetCandidate();
                    });
                }
            });

            _identifyCancelTokenSource = new CancellationTokenSource();

            _identifyTask.Start();//启动取消令牌后开始识别
        }

        /// <summary>
        /// 获取候选词
        /// </summary>
        private void GetCandidate()
        {
            //筆畫流
            var s = new MemoryStream();
            //筆畫轉成流
            Strokes.Save(s);
            //墨跡
            var ink = new Microsoft.Ink.Ink();//微软墨迹库
            //流解析成墨迹
            ink.Load(s.ToArray());
            //识别器上下文
            using (var rc = new RecognizerContext())
            {
                //墨跡賦值
                rc.Strokes = ink.Strokes;
                // The WPF strokes were saved above as ink serialized format bytes and loaded into
                // a Microsoft.Ink object so the recognizer context can take them. Recognition
                // errors are caught here and only their message is logged.
                try
                {
                    //識別結果
                    RecognitionStatus _recognitionStatus;
                    //識別
                    var recResult = rc.Recognize(out _recognitionStatus);

                    //識別成功
                    if (_recognitionStatus == RecognitionStatus.NoError)
                    {
                        //清理候选词
                        _condidateList.Clear();
                        //替代候选词
                        RecognitionAlternates alts = recResult.GetAlternatesFromSelection();
                        //添加候选词数量
                        for (var i = 0; i < alts.Count; i++)
                        {
                            // Stops filling the list once cancellation is requested, and the
                            // partly filled list is then not raised.
                            if (_identifyCancelTokenSource.IsCancellationRequested) return;
                            // Empty alternates are skipped. The same list instance is cleared and
                            // refilled on each successful run, and that instance is what
                            // subscribers receive.
                            if (alts[i].ToString() != string.Empty) _condidateList.Add(alts[i].ToString());
                        }
                        //触发候选词代理
                        OnCandidateCreated?.Invoke(this, _condidateList);

                    }
                }
                catch (Exception ex)
                {
                    Xmas12.Log.LogHelper.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// 切换手写语言
        /// </summary>
        /// <param name="cultureInfo">区域描述</param>
        public void SwitchLanguage(CultureInfo cultureInfo)
        {
            // Changes the current input language to the one for the culture, then restores the
            // saved renderer and the FontSize pen size.
            InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(cultureInfo);
            base.DynamicRenderer = _defaultDR;
            base.DefaultDrawingAttributes.Width = FontSize;
            base.DefaultDrawingAttributes.Height = FontSize;
        }
        /// <summary>
        /// 筆畫顏色重新賦值
        /// </summary>
        public void RefreshStrokeColor()
        {
            // Call this after changing StrokeColor. The property has no change callback, so new
            // strokes keep the old colour until this runs.
            base.DefaultDrawingAttributes.Color = (Media.Color)Media.ColorConverter.ConvertFromString(StrokeColor.ToString());
        }
    }
}
