/*
 * Base class for the window view models shown above. It sets a default view size of 1280 by 740,
 * exposes shared commands bound to virtual methods, and asks the view to close by raising
 * CloseRequest with a nullable result. Subclasses override GoBack and similar methods. The default
 * chain is GoBack, then Cancel, then RaiseCloseRequest(false). GoHomepage closes every window
 * except the home window. CombineMultiLanguage joins localized fragments with a separator chosen
 * by the current culture.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Framework
{
    /// <summary>
    /// 主视图模型基类
    /// </summary>
    public abstract class WindowViewModelMainBase : ObservableObject
    {
        public Action RefreshThemeAction;

        /// <summary>
        /// 视图宽度
        /// </summary>
        private int width;

        /// <summary>
        /// 视图高度
        /// </summary>
        private int height;

        /// <summary>
        /// The Result carries whatever RaiseCloseRequest was given. In the derived models, true
        /// marks a completed procedure and false an abort or a door close.
        /// </summary>
        public event EventHandler<CloseRequestEventArgs> CloseRequest;

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// 应用设置命令
        /// </summary>
        public ICommand AppSettingsCommand { get; private set; }
        /// <summary>
        /// 系统设置命令
        /// </summary>
        public ICommand SystemSettingsCommand { get; private set; }
        /// <summary>
        /// 后退命令
        /// </summary>
        public ICommand GoBackCommand { get; private set; }
        /// <summary>
        /// 返回主页命令
        /// </summary>
        public ICommand GoHomepageCommand { get; private set; }
        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand WindowCloseCommand { get; private set; }

        /// <summary>
        /// 视图宽度
        /// </summary>
        public int Width
        {
            get { return width; }
            set { SetProperty(ref width, value); }
        }

        /// <summary>
        /// 视图高度
        /// </summary>
        public int Height
        {
            get { return height; }
            set { SetProperty(ref height, value); }
        }

        /// <summary>
        /// The commands wrap virtual methods, so calling a command runs the most derived override,
        /// such as a subclass's GoBack.
        /// </summary>
        public WindowViewModelMainBase()
        {
            Width = 1280;
            Height = 740;

            CancelCommand = new RelayCommand(Cancel);
            AppSettingsCommand = new RelayCommand(AppSettings);
            SystemSettingsCommand = new RelayCommand(SystemSettings);
            GoBackCommand = new RelayCommand(GoBack);
            GoHomepageCommand = new RelayCommand(GoHomepage);
            SaveCommand = new RelayCommand(Save);
            WindowCloseCommand = new RelayCommand(WindowClose);
        }

        public virtual void RaiseCloseRequest(bool? dialogResult)
        {
            // With no subscriber nothing happens, so the close request is lost.
            CloseRequest?.Invoke(this, new CloseRequestEventArgs(dialogResult));
        }

        /// <summary>
        /// 取消时调用
        /// </summary>
        protected virtual void Cancel()
        {
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// 应用设置
        /// </summary>
        public virtual void AppSettings()
        {

        }

        /// <summary>
        /// 系统设置
        /// </summary>
        public virtual void SystemSettings()
        {

        }

        /// <summary>
        /// 后退
        /// </summary>
        public virtual void GoBack()
        {
            // By default, going back is the same as cancelling: close with false.
            Cancel();
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        public virtual void GoHomepage()
        {
            // A snapshot is taken so that closing windows does not change the collection being
            // iterated.
            List<Window> windows = Application.Current.Windows.Cast<Window>().ToList();
            foreach (var win in windows)
            {
                // Matches on Window.Name: every window without that name is closed, including the
                // one that owns this view model, and the window named "HomeWindow" is brought to
                // the front.
                if (win.Name != "HomeWindow")
                {
                    win.Close();
                }
                else
                {
                    win.Activate();
                }
            }
        }

        public virtual void Save()
        {

        }

        public virtual void WindowClose()
        {

        }

        public virtual void OnLoaded()
        {

        }

        public virtual void OnClosed(EventArgs e)
        {

        }

        /// <summary>
        /// Joins the fragments with a space, or with no separator for zh-Hans, zh-Hant and ja-JP.
        /// For example, ["A","B"] gives "A B" in English and "AB" in Chinese. A null or empty list
        /// returns an empty string.
        /// </summary>
        public string CombineMultiLanguage(List<string> values)
        {
            if (values != null && values.Count > 0)
            {
                var value = string.Empty;
                var strSpliter = " ";

                if (UserConfig.Instance.CurrentCulture == "zh-Hans" || UserConfig.Instance.CurrentCulture == "zh-Hant" || UserConfig.Instance.CurrentCulture == "ja-JP")
                {
                    strSpliter = string.Empty;
                }

                for (int i = 0; i < values.Count; i++)
                {
                    if (i == 0)
                    {
                        value += values[i];
                    }
                    else
                    {
                        value += strSpliter + values[i];
                    }
                }
                return value;
            }

            return string.Empty;
        }
    }

    public class CloseRequestEventArgs : EventArgs
    {
        public bool? Result { get; private set; }

        /// <summary>
        /// The internal constructor means only code in this assembly creates these arguments, which
        /// in practice happens through RaiseCloseRequest.
        /// </summary>
        internal CloseRequestEventArgs(bool? result)
        {
            Result = result;
        }
    }

}
