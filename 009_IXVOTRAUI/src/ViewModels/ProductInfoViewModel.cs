/*
 * Shows product information as pageable cards: one for the host, one for the control unit and one
 * for each module. The constructor creates a PagingConfig whose callback stores a page index and
 * refreshes the view, then calls GetProductInfo. GetProductInfo builds the full card list through
 * AnalysisProductInfo, computes the page count, clamps the current page, and has RefreshShowData
 * copy that page's slice into ShowDatas. The flip commands step through pages and wrap around at
 * both ends. ProductItem and ItemInfo are observable models for a card and its rows. Each card is
 * padded to at least five rows and gets rounded corners on its first and last row.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class ProductInfoViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Holds the full card list. ShowDatas holds only the slice for the current page.
        /// </summary>
        private ObservableCollection<ProductItem> _ProductItemList;
        private ObservableCollection<ProductItem> _ShowDatas;
        private PagingConfig _PagingConfig;

        public ICommand SlideFlipUpCommand { get; private set; }
        public ICommand SlideFlipDownCommand { get; private set; }

        public ObservableCollection<ProductItem> ProductItemList
        {
            get => _ProductItemList;
            set => SetProperty(ref _ProductItemList, value);
        }

        public ObservableCollection<ProductItem> ShowDatas
        {
            get => _ShowDatas;
            set => SetProperty(ref _ShowDatas, value);
        }

        public PagingConfig PagingConfig
        {
            get => _PagingConfig;
            set => SetProperty(ref _PagingConfig, value);
        }

        public ProductInfoViewModel()
        {
            SlideFlipUpCommand = new RelayCommand(SlideFlipUp);
            SlideFlipDownCommand = new RelayCommand(SlideFlipDown);

            var lang = LanguageHelper.LanguageResource;
            // The callback receives a page index, stores it in PageNumber and rebuilds the visible
            // slice.
            PagingConfig = new PagingConfig(1, 2, (int pageIndex) =>
            {
                PagingConfig.PageNumber = pageIndex;
                RefreshShowData();
            });

            // Must run after PagingConfig is assigned, because GetProductInfo reads
            // ItemsCountPerPage and PageNumber.
            GetProductInfo();
        }

        private void GetProductInfo()
        {
            AnalysisProductInfo();
            // The page count rounds up. For example, 5 cards at 2 per page gives Ceiling(2.5) = 3.
            // Multiplying by 1.0 forces floating-point division; integer division would give 2.
            PagingConfig.PageCount = (int)Math.Ceiling(ProductItemList.Count * 1.0 / PagingConfig.ItemsCountPerPage);
            // Clamps the page when the list has fewer pages than the current one. With no product
            // info the count is 0, so PageNumber becomes 0 and RefreshShowData produces an empty
            // page.
            if (PagingConfig.PageNumber > PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
            }
            RefreshShowData();
        }

        private void AnalysisProductInfo()
        {
            var lang = LanguageHelper.LanguageResource;
            // The list is rebuilt from scratch on every call. If GetProductInfo returns null, it
            // stays empty.
            ProductItemList = new ObservableCollection<ProductItem>();

            var productInfo = SystemAPI.GetProductInfo();

            if (productInfo is not null)
            {
                // The board type is read once from live data. It is used only to label PMH
                // modules.
                var boardType = ControllerAPI.GetLiveData().BoardType;
                ProductItem hostItem = new ProductItem()
                {
                    Title = lang["Host"],
                    IconSource = "host_Icon_DrawingImage",
                };
                hostItem.ItemList.Add(new ItemInfo { Name = lang["ProductInfo_Model"], Content = productInfo.Host.Model });
                hostItem.ItemList.Add(new ItemInfo { Name = lang["ProductInfo_SN"], Content = productInfo.Host.SN });
                hostItem.ItemList.Add(new ItemInfo { Name = lang["ProductInfo_MainVersion"], Content = productInfo.Host.FirmwareVersion });
                // A medium other than Gas, Water or Oil shows as an empty string.
                hostItem.ItemList.Add(new ItemInfo { Name = lang["WorkingMedium"], Content = GetMediumText(productInfo.Host.Medium) });
                hostItem.ItemList.Add(new ItemInfo { Name = lang["ProductInfo_PressureRange"], Content = productInfo.Host.ControlPressureRange });
                ProductItemList.Add(hostItem);

                ProductItem controllerItem = new ProductItem()
                {
                    Title = lang["ProductInfo_ControlUnit"],
                    IconSource = "controlBoard_Icon_DrawingImage",
                };
                controllerItem.ItemList.Add(new ItemInfo() { Name = lang["ProductInfo_SN"], Content = productInfo.Controller.SN });
                controllerItem.ItemList.Add(new ItemInfo() { Name = lang["FirmwareVersion"], Content = productInfo.Controller.FirmwareVersion });
                controllerItem.ItemList.Add(new ItemInfo() { Name = lang["ProductInfo_HardWareVersion"], Content = productInfo.Controller.HardWareVersion });
                // Two empty rows pad the control unit card from three rows to five, the same
                // height as the host card.
                controllerItem.ItemList.Add(new ItemInfo());
                controllerItem.ItemList.Add(new ItemInfo());
                ProductItemList.Add(controllerItem);


                for (int i = 0; i < productInfo.Modules.Count; i++)
                {
                    ProductItem moduleItem = new ProductItem();
                    string title = string.Empty;
                    // BoardPMType.Unknown leaves the title empty and sets no icon. So does
                    // PMHigh on a board that is neither Double nor Single.
                    switch (productInfo.Modules[i].PMType)
                    {
                        case BoardPMType.Unknown:
                            break;
                        case BoardPMType.Controlling:
                            title = lang["Pressure"];
                            moduleItem.IconSource = "intModule_Range_DrawingImage";
                            break;
                        // Only Liquid and Gas boards get a title and icon for PMH. Any other board
                        // type leaves both unset.
                        case BoardPMType.PMH:
                            if (boardType == ControllerBoardType.Liquid)
                            {
                                title = lang["ProductInfo_HighPressure"];
                                moduleItem.IconSource = "pmhModule_Range_DrawingImage";
                            }
                            else if (boardType == ControllerBoardType.Gas)
                            {
                                title = lang["Internal"];
                                moduleItem.IconSource = "intModule_Range_DrawingImage";
                            }
                            break;
                        case BoardPMType.PML:
                            title = lang["ProductInfo_LowPressure"];
                            moduleItem.IconSource = "pmlModule_Range_DrawingImage";
                            break;
                        case BoardPMType.ExtA:
                        case BoardPMType.ExtB:
                            title = lang["Extend"];
                            moduleItem.IconSource = "extModule_Range_DrawingImage";
                            break;
                        case BoardPMType.ATM:
                        case BoardPMType.BPM:
                            title = lang["AtmosphericPressure"];
                            moduleItem.IconSource = "atmModule_Range_DrawingImage";
                            break;
                    }
                    // When no case set a title, an empty string is still passed as the first part.
                    moduleItem.Title = CombineMultiLanguage(new List<string>() { title, lang["Module"] });

                    moduleItem.ItemList.Add(new ItemInfo() { Name = lang["ProductInfo_SN"], Content = productInfo.Modules[i].SN });
                    moduleItem.ItemList.Add(new ItemInfo() { Name = lang["Version"], Content = productInfo.Modules[i].Version });

                    // A single range gets an unnumbered label. Several ranges get the label
                    // suffixed 1, 2, and so on. No ranges add no row. A non-empty Accuracy is
                    // appended after ", " to the RangeText.
                    if (productInfo.Modules[i].Ranges.Count == 1)
                    {
                        if (string.IsNullOrEmpty(productInfo.Modules[i].Ranges[0].Accuracy))
                            moduleItem.ItemList.Add(new ItemInfo() { Name = lang["InstrumentRange"], Content = productInfo.Modules[i].Ranges[0].RangeText });
                        else
                            moduleItem.ItemList.Add(new ItemInfo() { Name = lang["InstrumentRange"], Content = productInfo.Modules[i].Ranges[0].RangeText + ", " + productInfo.Modules[i].Ranges[0].Accuracy });
                    }
                    else if (productInfo.Modules[i].Ranges.Count > 1)
                    {
                        for (int j = 0; j < productInfo.Modules[i].Ranges.Count; j++)
                        {
                            if (string.IsNullOrEmpty(productInfo.Modules[i].Ranges[j].Accuracy))
                                moduleItem.ItemList.Add(new ItemInfo() { Name = lang["InstrumentRange"] + (j + 1).ToString(), Content = productInfo.Modules[i].Ranges[j].RangeText });
                            else
                                moduleItem.ItemList.Add(new ItemInfo() { Name = lang["InstrumentRange"] + (j + 1).ToString(), Content = productInfo.Modules[i].Ranges[j].RangeText + ", " + productInfo.Modules[i].Ranges[j].Accuracy });
                        }
                    }
                    // Pads each module card to five rows. SN, Version and one range make three
                    // rows, so two blanks are added. With four ranges there are six rows, len is
                    // -1, and the loop adds nothing.
                    int len = 5 - moduleItem.ItemList.Count;
                    for (int j = 0; j < len; j++)
                    {
                        moduleItem.ItemList.Add(new ItemInfo());
                    }
                    ProductItemList.Add(moduleItem);
                }

                // Runs after all cards exist. Every card has at least five rows, so index 0 and
                // Count - 1 are always different rows.
                for (int i = 0; i < ProductItemList.Count; i++)
                {
                    // The first row gets rounded top corners and the last row rounded bottom
                    // corners. Only the last row has IsShowSplitOffline set to false; the others
                    // keep the default true.
                    ProductItemList[i].ItemList[0].StrCornerRadius = "5,5,0,0";
                    ProductItemList[i].ItemList[ProductItemList[i].ItemList.Count - 1].StrCornerRadius = "0,0,5,5";
                    ProductItemList[i].ItemList[ProductItemList[i].ItemList.Count - 1].IsShowSplitOffline = false;
                }
            }
        }

        private string GetMediumText(IXVOTRA.Common.Enum.PressureMedium pressureMedium)
        {
            // Gas, Water and Oil map to localized text. Any other value returns an empty string.
            string mediumText = string.Empty;
            switch (pressureMedium)
            {
                case IXVOTRA.Common.Enum.PressureMedium.Gas:
                    mediumText = LanguageHelper.LanguageResource["Gas"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Water:
                    mediumText = LanguageHelper.LanguageResource["Water"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Oil:
                    mediumText = LanguageHelper.LanguageResource["Oil"];
                    break;
                default:
                    break;
            }
            return mediumText;
        }

        private void RefreshShowData()
        {
            List<ProductItem> productItemList = new List<ProductItem>();
            // Worked example: page 2 at 2 per page gives startNum 2 and endNum 4, so the cards at
            // indexes 2 and 3 are shown. The last page may hold fewer cards.
            int startNum = (PagingConfig.PageNumber - 1) * PagingConfig.ItemsCountPerPage;
            int endNum = PagingConfig.PageNumber * PagingConfig.ItemsCountPerPage;
            for (int i = 0; i < ProductItemList.Count; i++)
            {
                if (startNum <= i && i < endNum)
                {
                    productItemList.Add(ProductItemList[i]);
                }
            }
            // A new collection replaces ShowDatas, so SetProperty raises a change notification.
            ShowDatas = new ObservableCollection<ProductItem>(productItemList);
        }

        private void SlideFlipUp()
        {
            // Flipping up from page 1 wraps to the last page.
            if (PagingConfig.PageNumber == 1)
            {
                PagingConfig.PageNumber = PagingConfig.PageCount;
                RefreshShowData();
                return;
            }
            // A PageNumber of 0, as with an empty list, matches neither branch when PageCount is
            // not 0, so nothing changes.
            if (PagingConfig.PageNumber > 1)
            {
                PagingConfig.PageNumber -= 1;
                RefreshShowData();
                return;
            }
        }

        private void SlideFlipDown()
        {
            // Flipping down from the last page wraps to page 1. With 3 pages, page 3 goes to 1 and
            // page 1 goes to 2.
            if (PagingConfig.PageNumber == PagingConfig.PageCount)
            {
                PagingConfig.PageNumber = 1;
                RefreshShowData();
                return;
            }
            if (PagingConfig.PageNumber < PagingConfig.PageCount)
            {
                PagingConfig.PageNumber += 1;
                RefreshShowData();
                return;
            }
        }
    }

    /// <summary>
    /// Card model holding a title, an icon resource key and the observable rows shown inside the
    /// card.
    /// </summary>
    public class ProductItem : ObservableObject
    {
        private string _Title = string.Empty;
        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        private string _IconSource = string.Empty;
        public string IconSource
        {
            get => _IconSource;
            set => SetProperty(ref _IconSource, value);
        }

        /// <summary>
        /// Initialized so rows can be added straight after construction without assigning a list
        /// first.
        /// </summary>
        private ObservableCollection<ItemInfo> _ItemList = new ObservableCollection<ItemInfo>();
        public ObservableCollection<ItemInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }
    }

    public class ItemInfo : ObservableObject
    {
        private string _Name = string.Empty;
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        private string _Content = string.Empty;
        public string Content
        {
            get => _Content;
            set => SetProperty(ref _Content, value);
        }

        /// <summary>
        /// Corner radius stored as text such as "5,5,0,0". It stays empty for middle rows.
        /// </summary>
        private string _StrCornerRadius = string.Empty;
        public string StrCornerRadius
        {
            get => _StrCornerRadius;
            set => SetProperty(ref _StrCornerRadius, value);
        }

        private bool _IsShowSplitOffline = true;
        public bool IsShowSplitOffline
        {
            get => _IsShowSplitOffline;
            set => SetProperty(ref _IsShowSplitOffline, value);
        }
    }
}
