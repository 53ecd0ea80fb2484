/*
 * Backs one person or department box in the organization chart, turning mouse, keyboard,
 * context-menu and drag input into instant-message conversations or message windows. Presses on
 * any item are recorded in a static two-slot array and a shared 300 ms timer. When the timer
 * fires, it treats two presses on the same item as a double-click and opens a message window.
 * Sending from the menu, the Return key, a double-click or a drag uses the same recipients: the
 * checked items under expanded parents in either the search list or the org list on App.ViewModel,
 * or this item alone when none is checked. The template parts must be applied before the keyboard
 * and mouse handlers work, and the DataContext must already be an OrgItemViewModel at that point.
 */
namespace PELREREN.Lync.AddIn.Controls
{
    using PELREREN.Lync.AddIn.Class;
    using PELREREN.Lync.AddIn.ViewModels;
    using PELREREN.Lync.AddIn.Windows.Message;
    using PELREREN.Lync.Common;
    using Microsoft.Lync.Model;
    using Microsoft.Lync.Model.Conversation;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;

    /// <summary>
    /// 組織圖Item
    /// </summary>
    [Localizability(LocalizationCategory.None)]
    public sealed class OrgItem : ContentControl
    {
        #region Private fields

        // 記錄是否按住滑鼠
        private bool IsClickedDrag = false;

        /// <summary>
        /// Shared by every item and created in the static constructor. Each press restarts the
        /// wait, and when it elapses DoubleClickTimer_Elapsed decides whether the presses made a
        /// double-click.
        /// </summary>
        private static System.Timers.Timer DoubleClickTimer;

        /// <summary>
        /// Slot 0 holds the item of the first press and slot 1 the item of the next.
        /// DoubleClickTimer_Elapsed compares them and empties both. Being static, the pair is shared
        /// by every item in the chart.
        /// </summary>
        private static OrgItem[] DoubleClickItems = new OrgItem[2];

        // CheckedBox
        private CheckBox PART_CheckedBox;

        // PART_ExtendButton
        private ToggleButton PART_ExtendButton;

        private Microsoft.Lync.Model.Conversation.Conversation Conversation { get; set; }

        #endregion

        #region 事件

        /// <summary>
        /// 展開事件
        /// </summary>
        public static readonly RoutedEvent ExtendEvent = EventManager.RegisterRoutedEvent("Extend", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OrgItem));

        /// <summary>
        /// 收合事件
        /// </summary>
        public static readonly RoutedEvent CollapseEvent = EventManager.RegisterRoutedEvent("Collapse", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OrgItem));

        /// <summary>
        /// 展開事件
        /// </summary>
        public event RoutedEventHandler Extend
        {
            // Goes through the routed-event system, so a handler added here also runs for Extend
            // events that bubble up from elements inside this one. Check e.Source when only this
            // item matters.
            add { this.AddHandler(ExtendEvent, value); }
            remove { this.RemoveHandler(ExtendEvent, value); }
        }

        /// <summary> 
        /// 收合事件 
        /// </summary> 
        public event RoutedEventHandler Collapse
        {
            add { this.AddHandler(CollapseEvent, value); }
            remove { this.RemoveHandler(CollapseEvent, value); }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// 列表下層台頭
        /// </summary>
        public static readonly DependencyProperty ItemDataTemplateProperty = DependencyProperty.Register("ItemDataTemplate", typeof(DataTemplate), typeof(OrgItem), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 列表下層台頭
        /// </summary>
        public DataTemplate ItemDataTemplate
        {
            get { return (DataTemplate)GetValue(ItemDataTemplateProperty); }
            set { SetValue(ItemDataTemplateProperty, value); }
        }

        /// <summary>
        /// 是否選取
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(OrgItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 是否展開
        /// </summary>
        private static void IsExtendChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Only registered as the callback for IsExtendProperty, so o is always an OrgItem.
            OrgItem item = (OrgItem)o;

            // WPF calls this only when the value actually changes, so setting IsExtend to its
            // current value raises neither Extend nor Collapse.
            if ((bool)e.NewValue)
                item.RaiseEvent(new RoutedEventArgs(OrgItem.ExtendEvent));
            else
                item.RaiseEvent(new RoutedEventArgs(OrgItem.CollapseEvent));
        }

        /// <summary>
        /// 是否選取
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// 是否展開
        /// </summary>
        public static readonly DependencyProperty IsExtendProperty = DependencyProperty.Register("IsExtend", typeof(bool), typeof(OrgItem), new FrameworkPropertyMetadata(false, IsExtendChanged));

        /// <summary>
        /// 是否展開
        /// </summary>
        public bool IsExtend
        {
            get { return (bool)GetValue(IsExtendProperty); }
            set { SetValue(IsExtendProperty, value); }
        }

        /// <summary>
        /// 是否勾選
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(OrgItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 是否勾選
        /// </summary>
        public bool? IsChecked
        {
            // Tri-state. The Space handler treats null as a third state and turns it into false
            // rather than toggling it.
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public OrgItemViewModel ViewModel
        {
            get
            {
                // The as-cast gives null when the DataContext is unset or of another type, and
                // most members below dereference the result without checking.
                return this.DataContext as OrgItemViewModel;
            }
        }
        #endregion

        #region Static ctor

        static OrgItem()
        {
            DoubleClickTimer = new System.Timers.Timer();
            // Makes WPF look up the default template by the OrgItem type, so the theme style must
            // supply the PART_ elements that OnApplyTemplate reads.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OrgItem), new FrameworkPropertyMetadata(typeof(OrgItem)));
            // Two presses must fall within this 300 ms window to count as a double-click.
            DoubleClickTimer.Interval = 300;
            DoubleClickTimer.Elapsed += new ElapsedEventHandler(DoubleClickTimer_Elapsed);
        }

        /// <summary>
        /// TimerEvent
        /// </summary>
        public static void DoubleClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread. Stopping first keeps the auto-resetting timer
            // from firing again before the slots are cleared.
            DoubleClickTimer.Stop();

            // Counts as a double-click only when both slots hold the same item. For example,
            // pressing A then A gives slots [A, A] and opens a message, while A then B gives [A,
            // B] and a single press leaves slot 1 null, and both cases do nothing but clear.
            if (DoubleClickItems[0] != null && DoubleClickItems[1] != null && DoubleClickItems[0] == DoubleClickItems[1])
            {
                OrgItem pressedItem = DoubleClickItems[0];

                // Windows and view-model lists belong to the UI thread, so the work is marshalled
                // there. Invoke blocks the timer thread until it finishes.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    List<MessageRecipientInfo> sips = new List<MessageRecipientInfo>();

                    List<OrgItemViewModel> TempList = null;

                    // A search-result item draws recipients from the search list, and a chart item
                    // draws them from the org list, so checks in one view never affect the other.
                    if (pressedItem.ViewModel.IsSearch)
                    {
                        TempList = App.ViewModel.SearchAllItem;
                    }
                    else
                    {
                        TempList = App.ViewModel.OrgAllItem;
                    }

                    // Counts checked items under expanded parents, whatever the parent's own check
                    // state.
                    int ExtendIsChecked = TempList.Count(s => s.IsChecked == true && s.Parent.IsExtend == true);

                    // With nothing checked under an expanded parent, the double-clicked person is
                    // the only recipient.
                    if (ExtendIsChecked == 0)
                    {
                        sips.Add(new MessageRecipientInfo() { UserSip = pressedItem.ViewModel.Model.Sip, DisplayName = pressedItem.ViewModel.Model.Displayname });
                    }
                    else
                    {
                        // Keeps an item only when its parent is expanded, the item is checked
                        // true, and the parent is unchecked or partly checked. For example, a
                        // checked child of an expanded parent whose IsChecked is true is left out.
                        // If every counted item is like that, sips stays empty.
                        TempList.Where(s =>
                        {
                            if (s.Parent.IsExtend)
                            {
                                if (s.IsChecked == true)
                                {
                                    return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                }
                            }

                            return false;
                        })
                        .ToList()
                        .ForEach(s =>
                        {
                            sips.Add(new MessageRecipientInfo() { UserSip = s.Model.Sip, DisplayName = s.Model.Displayname });
                        });
                    }

                    OrgItem.SetMessage(sips);
                }));
            }

            // Both slots are cleared on every tick, matched or not, so the next press starts a
            // fresh pair.
            DoubleClickItems[0] = null;
            DoubleClickItems[1] = null;
        }
        #endregion

        #region Override method

        /// <summary>
        /// Override: OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The hit area is kept on the view model so that other items can reach it. The
            // Left-arrow handler moves focus to the parent's hit area through this reference.
            this.ViewModel.PART_HitArea = this.GetTemplateChild("PART_HitArea") as Border;
            this.PART_CheckedBox = this.GetTemplateChild("PART_CheckedBox") as CheckBox;
            this.PART_ExtendButton = GetTemplateChild("PART_ExtendButton") as ToggleButton;

            // These handlers assume PART_HitArea exists. The null test further down comes after
            // these uses.
            ViewModel.PART_HitArea.MouseDown += new MouseButtonEventHandler(PART_HitArea_MouseDown);
            ViewModel.PART_HitArea.KeyDown += new KeyEventHandler(PART_HitArea_KeyDown);
            ViewModel.PART_HitArea.GotFocus += new RoutedEventHandler(PART_HitArea_GotFocus);

            // Clicking the check box or the expand button moves keyboard focus back to the hit
            // area, so Space, Return and the arrow keys keep reaching PART_HitArea_KeyDown.
            PART_CheckedBox.Click += new RoutedEventHandler(PART_Click);

            if (PART_ExtendButton != null)
            {
                PART_ExtendButton.Click += new RoutedEventHandler(PART_Click);
            }

            if (ViewModel.PART_HitArea != null)
            {
                ViewModel.PART_HitArea.ContextMenuOpening += new ContextMenuEventHandler(PART_HitArea_ContextMenuOpening);

                // MenuItem.Click bubbles, so this one handler on the context menu receives clicks
                // from every menu item and MenuClick tells them apart by Tag.
                ViewModel.PART_HitArea.ContextMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(MenuClick));

                // Left presses on the quick-menu images inside the item arrive here.
                // QuickMenuClick filters them.
                ViewModel.PART_HitArea.AddHandler(Border.MouseLeftButtonDownEvent, new RoutedEventHandler(QuickMenuClick));
            }
        }

        /// <summary>
        /// 快速選單
        /// </summary>
        public void QuickMenuClick(object o, RoutedEventArgs e)
        {
            // Only presses on an Image inside a ContentPresenter count. Presses on anything else
            // in the hit area are ignored here and still reach PART_HitArea_MouseDown.
            if (e.Source is ContentPresenter)
            {
                if (e.OriginalSource is Image)
                {
                    Image TempImage = e.OriginalSource as Image;

                    if (TempImage.Tag != null)
                    {
                        // The Tag picks the action: "QuickMenu1" starts an instant-message
                        // conversation and "QuickMenu2" opens a message window. In both cases the
                        // recipient is the image's own DataContext, not this item's ViewModel.
                        if (TempImage.Tag.ToString() == "QuickMenu1")
                        {
                            OrgItemViewModel TempViewModel = TempImage.DataContext as OrgItemViewModel;
                            
                            this.SetIM(new List<string> { TempViewModel.Model.Sip });
                        }
                        else if (TempImage.Tag.ToString() == "QuickMenu2")
                        {
                            OrgItemViewModel TempViewModel = TempImage.DataContext as OrgItemViewModel;

                            List<MessageRecipientInfo> sips = new List<MessageRecipientInfo>();

                            sips.Add(new MessageRecipientInfo() { UserSip = TempViewModel.Model.Sip, DisplayName = TempViewModel.Model.Displayname });

                            SetMessage(sips);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 選單點選
        /// </summary>
        public void MenuClick(object o, RoutedEventArgs e)
        {
            // Receives the bubbled MenuItem.Click from the context menu. The clicked menu item's
            // Tag chooses the action, and its DataContext supplies the single recipient for cases
            // "3" and "4".
            FrameworkElement fe = e.Source as FrameworkElement;

            if (fe != null)
            {
                OrgItemViewModel TempViewModel = fe.DataContext as OrgItemViewModel;

                try
                {
                    // A menu item without a Tag throws here, and the catch below logs the
                    // exception.
                    switch (fe.Tag.ToString())
                    {
                        // 即時通訊內所有勾選
                        case "1":
                            // Case "1" sends an instant message to every checked item picked by
                            // the shared selection rule. Unlike Return or a double-click, it does
                            // not fall back to this item when nothing is checked.
                            List<string> SendItems = new List<string>();

                            if (this.ViewModel.IsSearch)
                            {
                                App.ViewModel.SearchAllItem.Where(s =>
                                {
                                    if (s.Parent.IsExtend)
                                    {
                                        if (s.IsChecked == true)
                                        {
                                            // Same selection rule as in DoubleClickTimer_Elapsed.
                                            return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                        }
                                    }

                                    return false;
                                })
                                .ToList()
                                .ForEach(s =>
                                {
                                    SendItems.Add(s.Model.Sip);
                                });
                            }
                            else
                            {
                                App.ViewModel.OrgAllItem.Where(s =>
                                {
                                    if (s.Parent.IsExtend)
                                    {
                                        if (s.IsChecked == true)
                                        {
                                            return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                        }
                                    }

                                    return false;
                                })
                                .ToList()
                                .ForEach(s =>
                                {
                                    SendItems.Add(s.Model.Sip);
                                });
                            }

                            SetIM(SendItems);
                            break;

                        // 訊息內所有勾選
                        case "2":

                            // Case "2" applies the same rule but collects SIP and display-name
                            // pairs for a message window.
                            var sips = new List<MessageRecipientInfo>();

                            if (this.ViewModel.IsSearch)
                            {
                                App.ViewModel.SearchAllItem.Where(s =>
                                {
                                    if (s.Parent.IsExtend)
                                    {
                                        if (s.IsChecked == true)
                                        {
                                            // Same selection rule as in DoubleClickTimer_Elapsed.
                                            return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                        }
                                    }

                                    return false;
                                })
                                .ToList()
                                .ForEach(s =>
                                {
                                    sips.Add(new MessageRecipientInfo() { UserSip = s.Model.Sip, DisplayName = s.Model.Displayname });
                                });
                            }
                            else
                            {
                                App.ViewModel.OrgAllItem.Where(s =>
                                {
                                    if (s.Parent.IsExtend)
                                    {
                                        if (s.IsChecked == true)
                                        {
                                            return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                        }
                                    }

                                    return false;
                                })
                                .ToList()
                                .ForEach(s =>
                                {
                                    sips.Add(new MessageRecipientInfo() { UserSip = s.Model.Sip, DisplayName = s.Model.Displayname });
                                });
                            }

                            SetMessage(sips);

                            break;

                        // 即時通訊
                        case "3":
                            // Cases "3" and "4" act on one person, the one whose view model the
                            // menu item carries.
                            SetIM(new List<string> { TempViewModel.Model.Sip });
                            break;

                        // 訊息
                        case "4":

                            SetMessage(new List<MessageRecipientInfo> { new MessageRecipientInfo() { UserSip = TempViewModel.Model.Sip, DisplayName = TempViewModel.Model.Displayname } });
                            break;
                    }
                }
                catch (Exception Ex)
                {
                    // Any failure in building recipients or starting the conversation is logged
                    // and not rethrown, so the menu stays usable.
                    Log.Write(Ex, AddinSetting.LogModel);
                }
            }
        }

        /// <summary>
        /// 右鍵選單開啟
        /// </summary>
        private void PART_HitArea_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Runs before the menu shows and switches the group IM and message entries on the view
            // model.
            OrgItemViewModel TempViewModel = this.DataContext as OrgItemViewModel;

            bool TempIsEnable = true;

            if (TempViewModel.IsSearch)
            {
                // Enables the group actions when any item in the relevant list is checked. Unlike
                // the sending code, it does not require the parent to be expanded.
                TempIsEnable = App.ViewModel.SearchAllItem.Count(s => s.IsChecked == true) > 0;
            }
            else
            {
                TempIsEnable = App.ViewModel.OrgAllItem.Count(s => s.IsChecked == true) > 0;
            }

            if (TempIsEnable)
            {
                TempViewModel.IMSEnable = true;

                TempViewModel.MessagesEnable = true;
            }
            else
            {
                TempViewModel.IMSEnable = false;

                TempViewModel.MessagesEnable = false;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        #endregion

        #region Control events

        /// <summary>
        /// 按下CheckBox與Button
        /// </summary>
        private void PART_Click(object sender, RoutedEventArgs e)
        {
            // Returning focus to the hit area also raises GotFocus, which marks the view model
            // selected.
            Keyboard.Focus(ViewModel.PART_HitArea);
        }

        /// <summary>
        /// 當滑鼠按下
        /// </summary>
        private void PART_HitArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The first press after a reset fills slot 0, and every later press before the timer
            // fires overwrites slot 1. For example, A, B, A gives [A, A] and counts as a
            // double-click.
            if (OrgItem.DoubleClickItems[0] == null)
            {
                OrgItem.DoubleClickItems[0] = this;
            }
            else
            {
                OrgItem.DoubleClickItems[1] = this;
            }

            // Starting the timer opens the 300 ms window in which a second press must land.
            OrgItem.DoubleClickTimer.Start();

            // Focusing the hit area raises GotFocus, which marks this item selected, and routes
            // later key presses to PART_HitArea_KeyDown.
            Keyboard.Focus(ViewModel.PART_HitArea);
        }

        /// <summary>
        /// Got焦點
        /// </summary>
        private void PART_HitArea_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selection follows keyboard focus. Nothing here clears IsSelected when focus leaves.
            ViewModel.IsSelected = true;

        }

        /// <summary>
        /// 按下按鍵
        /// </summary>
        public void PART_HitArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Return sends an IM, Space toggles the check, and Left and Right collapse, expand or
            // climb the tree.
            switch (e.Key)
            {
                case Key.Return:

                    try
                    {
                        List<OrgItemViewModel> TempList = null;

                        List<string> SendItems = new List<string>();

                        if (ViewModel.IsSearch)
                        {
                            TempList = App.ViewModel.SearchAllItem;
                        }
                        else
                        {
                            TempList = App.ViewModel.OrgAllItem;
                        }

                        // Same recipient choice as a double-click, except that the result is an IM
                        // conversation with SIP strings only.
                        int ExtendIsChecked = TempList.Count(s => s.IsChecked == true && s.Parent.IsExtend == true);

                        if (ExtendIsChecked == 0)
                        {
                            SendItems.Add(ViewModel.Model.Sip);
                        }
                        else
                        {
                            TempList.Where(s =>
                            {
                                if (s.Parent.IsExtend)
                                {
                                    if (s.IsChecked == true)
                                    {
                                        // Same selection rule as in DoubleClickTimer_Elapsed.
                                        return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                                    }
                                }

                                return false;
                            })
                            .ToList()
                            .ForEach(s =>
                            {
                                SendItems.Add(s.Model.Sip);
                            });
                        }

                        // SetIM goes to the web service and Lync, and any exception from either is
                        // logged in the catch below.
                        SetIM(SendItems);
                    }
                    catch (Exception Ex)
                    {
                        Log.Write(Ex, AddinSetting.LogModel);
                    }

                    break;

                // 鍵盤空白鍵勾選
                case Key.Space:
                    // Cycles the view model's check: null becomes false, false becomes true, and
                    // true becomes false, so Space never produces null.
                    if (!ViewModel.IsChecked.HasValue)
                    {
                        ViewModel.IsChecked = false;
                    }
                    else
                    {
                        ViewModel.IsChecked = !ViewModel.IsChecked;
                    }

                    break;

                // 鍵盤左方向鍵
                case Key.Left:
                    // On an expanded department that has a visible expand button, Left only
                    // collapses it. The break keeps focus where it is.
                    if (ViewModel.IsDept)
                    {
                        if (ViewModel.ExtendButtonVisibility == Visibility.Visible)
                        {
                            if (ViewModel.IsExtend)
                            {
                                ViewModel.IsExtend = false;
                                e.Handled = true;
                                break;
                            }
                        }
                    }

                    // Otherwise Left moves focus to the parent and collapses it, unless the
                    // parent's Deptcode is "TOP". That check assumes ViewModel.Parent is set.
                    if (ViewModel.Parent.Model.Deptcode != "TOP")
                    {
                        // The parent's PART_HitArea was stored by its own OnApplyTemplate, so the
                        // parent must already have applied its template.
                        Keyboard.Focus(ViewModel.Parent.PART_HitArea);

                        ViewModel.Parent.IsExtend = false;
                        e.Handled = true;
                        break;
                    }
                    else
                    { break; }

                // 鍵盤右方向鍵
                case Key.Right:
                    // Right only expands a collapsed department whose expand button is visible. In
                    // every other case it does nothing and leaves e.Handled false.
                    if (ViewModel.IsDept)
                    {
                        if (ViewModel.ExtendButtonVisibility == Visibility.Visible)
                        {
                            if (!ViewModel.IsExtend)
                            {
                                ViewModel.IsExtend = true;
                                e.Handled = true;
                                break;
                            }
                        }
                    }

                    break;
            }
        }

        #endregion

        #region 拖曳
        /// <summary>
        /// 滑鼠按下
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Marks a press on this control so that the next move with the left button held can
            // start a drag.
            IsClickedDrag = true;
        }

        /// <summary>
        /// 合鼠移至試窗
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Starts at most one drag per press, because the flag is cleared after DoDragDrop
            // returns.
            if (IsClickedDrag && e.LeftButton == MouseButtonState.Pressed)
            {
                string sipList = null;

                if (ViewModel.IsSearch)
                {
                    App.ViewModel.SearchAllItem.Where(s =>
                    {
                        if (s.Parent.IsExtend)
                        {
                            if (s.IsChecked == true)
                            {
                                // Same selection rule as in DoubleClickTimer_Elapsed.
                                return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                            }
                        }

                        return false;
                    })
                    .ToList()
                    .ForEach(s =>
                    {
                        // Builds a semicolon-terminated list. For example, two matching items with
                        // SIPs a and b give "a;b;".
                        sipList = sipList + s.Model.Sip + ";";
                    });
                }
                else
                {
                    App.ViewModel.OrgAllItem.Where(s =>
                    {
                        if (s.Parent.IsExtend)
                        {
                            if (s.IsChecked == true)
                            {
                                return s.Parent.IsChecked == null || s.Parent.IsChecked == false;
                            }
                        }

                        return false;
                    })
                    .ToList()
                    .ForEach(s =>
                    {
                        sipList = sipList + s.Model.Sip + ";";
                    });
                }

                // sipList stays null when nothing matches the selection rule, and then only this
                // item's SIP is dragged.
                if (sipList == null)
                {
                    // DoDragDrop blocks until the drop finishes or is cancelled. The drag offers
                    // text with Copy and Scroll effects.
                    DragDrop.DoDragDrop(this, new DataObject(DataFormats.Text, ViewModel.Model.Sip), DragDropEffects.Copy | DragDropEffects.Scroll);
                }
                else
                {
                    DragDrop.DoDragDrop(this, new DataObject(DataFormats.Text, sipList), DragDropEffects.Copy | DragDropEffects.Scroll);
                }

                // Cleared after the drag so that further movement during the same press does not
                // start another one.
                IsClickedDrag = false;
            }
        }

        /// <summary>
        /// 滑鼠放開
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Releasing the button without moving cancels the pending drag.
            IsClickedDrag = false;
        }

        #region ExecuteSendIM

        private void SetIM(List<string> sips)
        {
            // Sends the SIP list to the service's GetDeptUser method and reads the returned SIPs
            // from the first column of the first table.
            DataSet TempContactList = WebAccess.GetData<List<string>>(AddinSetting.Setting.WebServiceURL + "GetDeptUser", sips);

            Microsoft.Lync.Model.Conversation.Conversation Conversation = null;

            foreach (DataRow Dr in TempContactList.Tables[0].Rows)
            {
                // Rows matching the root item's SIP are skipped, so that address is never added as
                // a participant.
                if (App.ViewModel.RootItem.Model.Sip != Dr[0].ToString())
                {
                    // The conversation is created only when the first participant is found. If the
                    // service returns no rows, or only the root SIP, no conversation is started.
                    if (Conversation == null)
                    {
                        Conversation = App.ViewModel.Lync.ConversationManager.AddConversation();
                    }

                    // Each remaining SIP is resolved to a Lync contact through
                    // App.ViewModel.GetContact and added to the same conversation.
                    Conversation.AddParticipant(App.ViewModel.GetContact(Dr[0].ToString()));
                }
            }
        }

        private static void SetMessage(List<MessageRecipientInfo> sips)
        {
            // Static so that the static timer handler can call it. A new window is opened on each
            // call, even when the list is empty.
            MessageWindow NewMessageWindow = new MessageWindow();

            foreach (var sip in sips)
            {
                NewMessageWindow.RecipientAdd(sip);
            }

            NewMessageWindow.Show();

            // Each window is registered in App.ViewModel.MessageWindows after it is shown, so the
            // application can reach every open message window.
            App.ViewModel.MessageWindows.Add(NewMessageWindow);
        }
        #endregion

        #endregion
    }
}
