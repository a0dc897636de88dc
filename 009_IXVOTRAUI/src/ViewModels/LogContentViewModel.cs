/*
 * Parses a text log file into entries separated by lines of asterisks. For each entry it keeps the
 * raw text, plus a LogStorageViewModel holding header fields taken from the entry's first eight
 * lines, with the newest entry first. It then filters those entries by space-separated regex
 * terms. The constructor reads the file first and only then copies LogStorageList into
 * SearchedList, so the view starts unfiltered. SearchCommand runs Search, which always starts
 * again from the full LogStorageList.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class LogContentViewModel : WindowViewModelBase
    {
        #region Properity
        public ObservableCollection<string> _logContentList;
        public ObservableCollection<string> LogContentList
        {
            get => _logContentList;
            set => SetProperty(ref _logContentList, value);
        }

        public ObservableCollection<LogStorageViewModel> _searchedList;
        public ObservableCollection<LogStorageViewModel> SearchedList
        {
            get => _searchedList;
            set => SetProperty(ref _searchedList, value);
        }

        private string _LogContent = default;
        public string LogContent
        {
            get => _LogContent;
            set => SetProperty(ref _LogContent, value);
        }

        private string _searchText;
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        private bool _isSearchListEmpty;
        public bool IsSearchListEmpty
        {
            get => _isSearchListEmpty;
            set => SetProperty(ref _isSearchListEmpty, value);
        }

        public ObservableCollection<LogStorageViewModel> _logStorageList;
        public ObservableCollection<LogStorageViewModel> LogStorageList
        {
            get => _logStorageList;
            set => SetProperty(ref _logStorageList, value);
        }
        #endregion
        #region Command
        public ICommand SearchCommand { get; set; }


        #endregion
        /// <summary>
        /// The pattern matches three asterisks followed by any number more. IsMatch searches
        /// anywhere in the line, so any line containing "***" counts as an entry separator.
        /// </summary>
        private const string patten = @"\*\*\*\**";

        /// <summary>
        /// The file is opened with FileShare.ReadWrite, so it can be read while another process
        /// still writes to it.
        /// </summary>
        public LogContentViewModel(string path)
        {
            SearchText = "";
            LogContentList = new ObservableCollection<string>();
            LogStorageList = new ObservableCollection<LogStorageViewModel>();

            SearchCommand = new RelayCommand(Search);
            
            ReadText(path);
            SearchedList = new ObservableCollection<LogStorageViewModel>(LogStorageList);
        }

        /// <summary>
        /// Each non-blank term narrows the result left by the previous term, so all terms must
        /// match. For example, "Error Disk" keeps only entries whose AllContent matches both. Terms
        /// are regex patterns, so a term such as "(" throws ArgumentException. Blank search text
        /// leaves the full list.
        /// </summary>
        private void Search()
        {
            SearchedList.Clear();
            SearchedList = new ObservableCollection<LogStorageViewModel>(LogStorageList);
            string[] searchTextList = SearchText.Split(' ');
            List<string> searchList = new List<string>();
            ObservableCollection<LogStorageViewModel> surplusList = new ObservableCollection<LogStorageViewModel>(LogStorageList);

            foreach (var s in searchTextList)
            {
                if (!String.IsNullOrWhiteSpace(s))
                {
                    searchList.Add(s);
                }
            }

            foreach (var s in searchList)
            {
                surplusList = new ObservableCollection<LogStorageViewModel>(SearchedList);
                SearchedList.Clear();
                foreach (var log in surplusList)
                {
                    if (Regex.IsMatch(log.AllContent, s))
                    {
                        SearchedList.Add(log);
                    }
                }
            }

            // The wrap in a new instance makes SetProperty see a new reference and raise
            // PropertyChanged for the final result.
            SearchedList = new ObservableCollection<LogStorageViewModel>(SearchedList);
            IsSearchListEmpty = SearchedList.Count == 0 ? true : false;
        }
        /// <summary>
        /// Lines accumulate into LogContent until a separator closes the entry. count numbers the
        /// lines within the current entry and is reset to 0 at each separator.
        /// </summary>
        private void ReadText(string path)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    LogContent = "";
                    string line = "";
                    LogStorageViewModel logStorageVM = new LogStorageViewModel();
                    int count = 0;
                    while ((line = reader.ReadLine()) != null)
                    {
                        count++;

                        #region get time log says
                        // The line is split at the first colon only, so header values may contain
                        // colons. Header lines two to eight must contain a colon, or
                        // information[1] throws IndexOutOfRangeException.
                        string[] information = line.Split(new[] { ':' }, 2);
                        if (count == 1)
                        {
                            // The first line after a separator supplies the time only if it is not
                            // itself a separator.
                            if (!Regex.IsMatch(line, patten))
                            {
                                logStorageVM.LogTime = information[1];
                            }
                        }
                        if (count == 2)
                        {
                            logStorageVM.LogType = information[1];
                        }
                        else if (count == 3)
                        {
                            logStorageVM.ComputerInfo = information[1];
                        }
                        else if (count == 4)
                        {
                            logStorageVM.ProcessInfo = information[1];
                        }
                        else if (count == 5)
                        {
                            logStorageVM.ThreadInfo = information[1];
                        }
                        else if (count == 6)
                        {
                            logStorageVM.MyProperty = information[1];
                        }
                        else if (count == 7)
                        {
                            logStorageVM.StackTrace = information[1];
                        }
                        else if (count == 8)
                        {
                            logStorageVM.CallSite = information[1];
                        }
                        #endregion

                        if (!Regex.IsMatch(line, patten))
                        {
                            LogContent += line + '\n';
                        }
                        else
                        {
                            count = 0;
                            // Inserting at index 0 puts later entries first. AllContent is set
                            // after the insert on the same object, so the stored entry still
                            // receives it.
                            LogContentList.Insert(0, LogContent);
                            LogStorageList.Insert(0, logStorageVM);
                            logStorageVM.AllContent = LogContent;
                            LogContent = "";
                            logStorageVM = new LogStorageViewModel();
                        }
                    }
                    // Removing the last item drops the first block inserted, which is the text
                    // before the first separator. Lines after the final separator are never added.
                    // For example, "A / *** / B / *** / C" yields only [B].
                    if (LogContentList.Count > 0) LogContentList.RemoveAt(LogContentList.Count - 1);
                    if (LogStorageList.Count > 0) LogStorageList.RemoveAt(LogStorageList.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// Holds one parsed entry. Fields one to eight come from the entry's header lines and
    /// AllContent holds the entry's full text. These are plain auto-properties that raise no change
    /// notification.
    /// </summary>
    public class LogStorageViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public string LogTime { get; set; }
        public string LogType { get; set; }
        public string ComputerInfo { get; set; }
        public string ProcessInfo { get; set; }
        public string ThreadInfo { get; set; }
        public string MyProperty { get; set; }
        public string StackTrace { get; set; }
        public string CallSite { get; set; }
        public string Content { get; set; }
        public string AllContent { get; set; }
    }
}
