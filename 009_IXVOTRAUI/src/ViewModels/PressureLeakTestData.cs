/*
 * Holds the running statistics of one test: start, end, minimum and maximum pressure points, plus
 * derived leakage, leak rate and duration strings, the chart image and the decimal count.
 * InitPressure seeds all four points with the first reading. SetEndPressure then moves the end
 * point on each later reading and widens the minimum or maximum. CalculateData derives leakage and
 * rate from the start and end points. Format and the per-point updates pass this object to each
 * point, so points format using the test's settings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using Xmas12.Core;
using Xmas12.DotNetEx;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 气密性压力测试缓存信息
    /// </summary>
    public class PressureLeakTestData: ObservableObject
    {
        /// <summary>
        /// Every point starts as a non-null instance, so Format and SetEndPressure can run even
        /// before InitPressure.
        /// </summary>
        private PressureLeakPointData _StartPressure= new PressureLeakPointData();
        /// <summary>
        /// 开始压力值
        /// </summary>
        public PressureLeakPointData StartPressure
        {
            get => _StartPressure;
            set => SetProperty(ref _StartPressure, value);
        }
        
        private PressureLeakPointData _EndPressure=new PressureLeakPointData();
        /// <summary>
        /// 结束压力值
        /// </summary>
        public PressureLeakPointData EndPressure
        {
            get => _EndPressure;
            set => SetProperty(ref _EndPressure, value);
        }

        private PressureLeakPointData _MinPressure = new PressureLeakPointData();
        /// <summary>
        /// 最小压力值
        /// </summary>
        public PressureLeakPointData MinPressure
        {
            get => _MinPressure;
            set => SetProperty(ref _MinPressure, value);
        }
        
        private PressureLeakPointData _MaxPressure=new PressureLeakPointData();
        /// <summary>
        /// 最大压力值
        /// </summary>
        public PressureLeakPointData MaxPressure
        {
            get => _MaxPressure;
            set => SetProperty(ref _MaxPressure, value);
        }

        private string _LeakageStr=string.Empty;
        /// <summary>
        /// 泄漏量
        /// </summary>
        public string LeakageStr
        {
            get => _LeakageStr;
            set => SetProperty(ref _LeakageStr, value);
        }

        private string _LeakRateStr_WithUnit=string.Empty;
        /// <summary>
        /// 泄漏量速率
        /// </summary>
        public string LeakRateStr_WithUnit
        {
            get => _LeakRateStr_WithUnit;
            set => SetProperty(ref _LeakRateStr_WithUnit, value);
        }

        private string _TestTimeSpanStr=string.Empty;
        /// <summary>
        /// 测试时间
        /// </summary>
        public string TestTimeSpanStr
        {
            get => _TestTimeSpanStr;
            set => SetProperty(ref _TestTimeSpanStr, value);
        }
        
        /// <summary>
        /// 图片
        /// </summary>
        public byte[]? ChartImage { get; set; } = null;

        /// <summary>
        /// 小数点后保留的位数
        /// </summary>
        public int Decimals { get; set; } = 0;
        
        /// <summary>
        /// 重置数据
        /// </summary>
        public void Reset()
        {
            // Reset assigns new point objects instead of clearing the existing ones. Bound views
            // get change notifications, while anything holding the old objects keeps the old
            // values.
            StartPressure=new PressureLeakPointData();
            EndPressure=new PressureLeakPointData();
            MinPressure=new PressureLeakPointData();
            MaxPressure=new PressureLeakPointData();
            LeakageStr = string.Empty;
            LeakRateStr_WithUnit = string.Empty;
            TestTimeSpanStr = string.Empty;
            ChartImage = null;
            Decimals = 0;
        }
        
        /// <summary>
        /// 格式化
        /// </summary>
        public void Format()
        {
            StartPressure.Format(this);
            EndPressure.Format(this);
            
            MinPressure.Format(this);
            MaxPressure.Format(this);
        }

        /// <summary>
        /// 初始化压力值
        /// </summary>
        /// <param name="liveDataValue"></param>
        /// <param name="dateTime"></param>
        public void InitPressure(double liveDataValue,DateTime dateTime)
        {
            // All four points start equal to the first reading, so SetEndPressure compares later
            // readings against that value.
            StartPressure.Value = liveDataValue;
            StartPressure.DateTime = dateTime;

            EndPressure.Value = liveDataValue;
            EndPressure.DateTime = dateTime;

            MinPressure.Value = liveDataValue;
            MinPressure.DateTime = dateTime;

            MaxPressure.Value = liveDataValue;
            MaxPressure.DateTime = dateTime;

            // Refreshes the display text of all four points after they are seeded.
            Format();
        }

        /// <summary>
        /// 设置结束压力值
        /// </summary>
        /// <param name="liveDataValue"></param>
        /// <param name="dateTime"></param>
        public void SetEndPressure(double liveDataValue,DateTime dateTime)
        {
            EndPressure.Value = liveDataValue;
            EndPressure.DateTime = dateTime;
            EndPressure.Format(this);
            // Each call updates at most one of the two bounds, which is enough while the minimum
            // is not above the maximum. For example, starting at 100, a reading of 98 moves the
            // minimum, and a later reading of 103 moves the maximum.
            if (XMath.IsLess(liveDataValue, MinPressure.Value))
            {
                MinPressure.Value = liveDataValue;
                MinPressure.DateTime = dateTime;
                MinPressure.Format(this);
            }
            else if (XMath.IsGreater(liveDataValue, MaxPressure.Value))
            {
                MaxPressure.Value = liveDataValue;
                MaxPressure.DateTime = dateTime;
                MaxPressure.Format(this);
            }
        }

        
        /// <summary>
        /// 计算数据
        /// </summary>
        /// <param name="runInfo"></param>
        public void CalculateData(PressureLeakRunInfo runInfo)
        {
            // The duration is measured between the timestamps of the start and end points, not the
            // configured test time.
            TimeSpan diff=EndPressure.DateTime-StartPressure.DateTime;
            double seconds = diff.TotalSeconds;
            // A zero or negative duration returns early, leaving any previous leakage, rate and
            // duration strings unchanged and avoiding division by zero.
            if (seconds <= 0)
            {
                return;
            }
            // The leakage is end minus start, so falling pressure gives a negative value. For
            // example, 100 to 97 over 60 s gives -3 and a rate of -0.05 per second, each formatted
            // with Decimals places.
            double pressureDiff=EndPressure.Value-StartPressure.Value;
            LeakageStr = XConvert.ToString(pressureDiff, Decimals, true);
            double vDiff=pressureDiff/seconds;
            string v=XConvert.ToString(vDiff, Decimals, true);
            // The rate label takes the unit string from the run info and appends "/s".
            LeakRateStr_WithUnit = v+" "+runInfo.UnitStr+"/s";
            // Uses the default TimeSpan format, for example 00:01:00 for one minute.
            TestTimeSpanStr = diff.ToString();
        }
    }
}
