/*
 * Shows raw touch coordinates for a touch test and tracks the horizontal swipe direction over the
 * svTouch scroll viewer. TouchDown records the start point and scroll offset and attaches
 * TouchMove. TouchMove updates the offset and the direction, with a dead zone of 50 units. TouchUp
 * detaches TouchMove and resets the offset. All positions are taken relative to the window.
 */
using Framework;
using IXVOTRA.UI.Models;
using IXVOTRA.UI.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    /// <summary>
    /// TouchTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TouchTestWindow : ToolWindow
    {
        private Point _startPosition;
        private double _startHorizontalOffset;
        private bool _isMoveBackward; //后翻
        /// <summary>
        /// Holds the start scroll offset minus the finger's horizontal travel; it is reset to zero
        /// on each TouchUp.
        /// </summary>
        private double _moveOffset;
        public TouchTestWindow() : base()
        {
            _isMoveBackward = true;
            this.InitializeComponent();

            _ViewModel = new TouchTestViewModel();
        }

        private void svTouch_TouchDown(object sender, TouchEventArgs e)
        {
            // Removing the handler before adding it keeps exactly one TouchMove subscription, even
            // if TouchDown fires twice without a TouchUp in between.
            svTouch.TouchMove -= svTouch_TouchMove;
            svTouch.TouchMove += svTouch_TouchMove;

            _startHorizontalOffset = svTouch.HorizontalOffset;
            TouchPoint touchPoint = e.GetTouchPoint(this);
            _startPosition = touchPoint.Position;

            txbTouch.Text = "(TouchDown) Position: " + _startPosition.X.ToString() + ", " + _startPosition.Y.ToString();
        }

        private void svTouch_TouchUp(object sender, TouchEventArgs e)
        {
            svTouch.TouchMove -= svTouch_TouchMove;
            if ((!_isMoveBackward) && (Math.Abs(_moveOffset) > 50)) //前进
            {
            }
            else if ((_isMoveBackward) && (Math.Abs(_moveOffset) > 50)) //后退
            {
            }
            // Resetting here means a later tap with no movement reaches TouchUp with a distance of
            // zero.
            _moveOffset = 0;
            txbTouch.Text = "(TouchUp)";
        }

        private void svTouch_TouchMove(object sender, TouchEventArgs e)
        {
            TouchPoint touchPoint = e.GetTouchPoint(this);
            Double oneStepPositionOffX = touchPoint.Position.X - _startPosition.X;
            // For example, a start offset of 0 and a finger moving 80 to the right give -80, which
            // marks backward. Moving 60 to the left gives 60, which marks forward. Values between
            // -50 and 50 keep the previous direction.
            _moveOffset = _startHorizontalOffset - oneStepPositionOffX;

            if (_moveOffset <= -50)
            {
                _isMoveBackward = true;
            }
            else if (_moveOffset >= 50)
            {
                _isMoveBackward = false;
            }
            txbTouch.Text = "(TouchMove) Position: " + touchPoint.Position.X.ToString() + ", " + touchPoint.Position.Y.ToString();
        }
    }
}
