/*
 * Implements a WPF templated panel that shows a banner area and a scrollable menu strip, and can
 * extend or collapse both. Changing IsExtend raises the bubbling Extend or Collapse event, and a
 * click or arrow/Return/Space key on the template's extend grid changes IsExtend. When Orientation
 * is Horizontal at template time, OnApplyTemplate builds two height storyboards and hooks them to
 * those events. The first SizeChanged of each animated part pins its measured height and stores it
 * as that part's extend target. Menu content comes from a BottomMenuItemsModel enumerated as
 * UIElements and is rebuilt whenever the model raises PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using PELREREN.Lync.AddIn.ViewModels;

namespace PELREREN.Lync.AddIn.Controls
{
    [Localizability(LocalizationCategory.Menu)]
    public sealed class BottomMenuPanel : ContentControl
    {
        /// <summary>
        /// Raised by IsExtendChanged when IsExtend turns true; in horizontal layout the panel
        /// itself listens for it to start the extend storyboard.
        /// </summary>
        public static readonly RoutedEvent ExtendEvent =
            EventManager.RegisterRoutedEvent("Extend", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BottomMenuPanel));

        public event RoutedEventHandler Extend
        {
            add { AddHandler(ExtendEvent, value); }
            remove { RemoveHandler(ExtendEvent, value); }
        }

        /// <summary>
        /// Raised by IsExtendChanged when IsExtend turns false; in horizontal layout it starts the
        /// collapse storyboard.
        /// </summary>
        public static readonly RoutedEvent CollapseEvent =
            EventManager.RegisterRoutedEvent("Collapse", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BottomMenuPanel));

        public event RoutedEventHandler Collapse
        {
            add { AddHandler(CollapseEvent, value); }
            remove { RemoveHandler(CollapseEvent, value); }
        }

        /// <summary>
        /// 菜单区域分割线色
        /// </summary>
        public static readonly DependencyProperty MenuPannelLineColorProperty =
            DependencyProperty.Register("MenuPannelLineColor", typeof(Brush), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(Brushes.White));

        /// <summary>
        /// This brush and the three below have no change callback and are never read by this class;
        /// each defaults to Brushes.White.
        /// </summary>
        public Brush MenuPannelLineColor
        {
            get { return (Brush)GetValue(MenuPannelLineColorProperty); }
            set { SetValue(MenuPannelLineColorProperty, value); }
        }

        /// <summary>
        /// 菜单区域渐变色
        /// </summary>
        public static readonly DependencyProperty MenuPannelGradientColorProperty =
            DependencyProperty.Register("MenuPannelGradientColor", typeof(Brush), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(Brushes.White));

        public Brush MenuPannelGradientColor
        {
            get { return (Brush)GetValue(MenuPannelGradientColorProperty); }
            set { SetValue(MenuPannelGradientColorProperty, value); }
        }

        /// <summary>
        /// 横幅区域背景色
        /// </summary>
        public static readonly DependencyProperty BannerPannelColorProperty =
            DependencyProperty.Register("BannerPannelColor", typeof(Brush), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(Brushes.White));

        public Brush BannerPannelColor
        {
            get { return (Brush)GetValue(BannerPannelColorProperty); }
            set { SetValue(BannerPannelColorProperty, value); }
        }

        /// <summary>
        /// 主题背景色 
        /// </summary>
        public static readonly DependencyProperty ThemeColorProperty =
            DependencyProperty.Register("ThemeColor", typeof(Brush), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(Brushes.White));

        public Brush ThemeColor
        {
            get { return (Brush)GetValue(ThemeColorProperty); }
            set { SetValue(ThemeColorProperty, value); }
        }

        /// <summary>
        /// The null default is replaced in the instance constructor, so every panel starts with a
        /// model of its own.
        /// </summary>
        public static readonly DependencyProperty MenuItemProperty =
          DependencyProperty.Register("MenuItem", typeof(BottomMenuItemsModel), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(null, MenuItemChanged));

        /// <summary>
        /// Keeps the banner grid holding at most the current Banner: it clears the grid, then adds
        /// the new element if there is one. Before the template is applied the part is null and
        /// nothing happens, and OnApplyTemplate adds the banner later.
        /// </summary>
        private static void BannerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BottomMenuPanel panel = (BottomMenuPanel)o;
            if (panel.PART_BanerPanel != null)
            {
                panel.PART_BanerPanel.Children.Clear();
                if (e.NewValue != null)
                {
                    panel.PART_BanerPanel.Children.Add((UIElement)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Detaches from the old model first so a replaced model can no longer rebuild this panel.
        /// Children are copied into the stack panel only if the template already exists; otherwise
        /// OnApplyTemplate does it. The subscription is made either way.
        /// </summary>
        private static void MenuItemChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                ((BottomMenuItemsModel)e.OldValue).PropertyChanged -= ((BottomMenuPanel)o).MenuItem_PropertyChanged;
            }

            if (e.NewValue != null)
            {
                BottomMenuPanel panel = (BottomMenuPanel)o;
                BottomMenuItemsModel items = (BottomMenuItemsModel)e.NewValue;
                if (panel.PART_RealMenuPanel != null)
                {
                    panel.PART_RealMenuPanel.Children.Clear();
                    foreach (UIElement item in items)
                    {
                        panel.PART_RealMenuPanel.Children.Add(item);
                    }
                }

                items.PropertyChanged += panel.MenuItem_PropertyChanged;
            }
        }

        ////// 横幅

        public static readonly DependencyProperty BannerProperty =
          DependencyProperty.Register("Banner", typeof(UIElement), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(null, BannerChanged));

        public UIElement Banner
        {
            get { return (UIElement)GetValue(BannerProperty); }
            set { SetValue(BannerProperty, value); }
        }

        public BottomMenuItemsModel MenuItem
        {
            get { return (BottomMenuItemsModel)GetValue(MenuItemProperty); }
            set { SetValue(MenuItemProperty, value); }
        }

        /// <summary>
        /// Read once, in OnApplyTemplate; only Horizontal wires the size handlers and storyboards,
        /// and a later change does not rewire them.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(BottomMenuPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        ////// Extend/Collapse
        public static readonly DependencyProperty IsExtendProperty =
           DependencyProperty.Register("IsExtend", typeof(bool), typeof(BottomMenuPanel),
             new FrameworkPropertyMetadata(true, IsExtendChanged));

        /// <summary>
        /// Runs only when the value actually changes, so setting IsExtend to its current value
        /// raises nothing. Because the default is true, the first event a fresh panel can raise is
        /// Collapse.
        /// </summary>
        private static void IsExtendChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            BottomMenuPanel panel = (BottomMenuPanel)o;
            if ((bool)e.NewValue)
            {
                panel.RaiseEvent(new RoutedEventArgs(ExtendEvent));
            }
            else
            {
                panel.RaiseEvent(new RoutedEventArgs(CollapseEvent));
            }
        }

        public bool IsExtend
        {
            get { return (bool)GetValue(IsExtendProperty); }
            set { SetValue(IsExtendProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the theme style supplies the template
        /// holding the PART_ elements looked up below.
        /// </summary>
        static BottomMenuPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BottomMenuPanel), new FrameworkPropertyMetadata(typeof(BottomMenuPanel)));
        }

        /// <summary>
        /// Assigning here runs MenuItemChanged while the template parts are still null, so only the
        /// PropertyChanged subscription happens now.
        /// </summary>
        public BottomMenuPanel()
        {
            // 패널마다 자기 메뉴 모델: 기본값으로 하나를 함께 쓰지 않는다
            MenuItem = new BottomMenuItemsModel();
        }

        /// <summary>
        /// These part references are null until OnApplyTemplate fills them.
        /// </summary>
        internal Grid PART_Extend;
        internal StackPanel PART_RealMenuPanel;
        internal ScrollViewer PART_MenuPanel;
        internal System.Windows.Controls.Primitives.UniformGrid PART_BanerPanel;

        /// <summary>
        /// Looks up the parts first, then adds any Banner and menu items that were set before the
        /// template existed. Storyboard_Create runs in the same call. That is before any layout
        /// pass can raise SizeChanged, so Extend_ST exists when the size handlers read it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_Extend = this.GetTemplateChild("PART_Extend") as Grid;
            PART_Extend.MouseLeftButtonDown += PART_Extend_MouseLeftButtonDown;
            PART_Extend.KeyDown += PART_Extend_KeyDown;

            PART_MenuPanel = this.GetTemplateChild("PART_MenuPanel") as ScrollViewer;
            PART_RealMenuPanel = this.GetTemplateChild("PART_RealMenuPanel") as StackPanel;
            PART_BanerPanel = this.GetTemplateChild("PART_BanerPanel") as System.Windows.Controls.Primitives.UniformGrid;

            if (Banner != null)
            {
                PART_BanerPanel.Children.Add(Banner);
            }

            foreach (UIElement item in this.MenuItem)
            {
                PART_RealMenuPanel.Children.Add(item);
            }

            if (Orientation == Orientation.Horizontal)
            {
                PART_MenuPanel.SizeChanged += PART_MenuPanel_SizeChanged;
                PART_BanerPanel.SizeChanged += PART_BanerPanel_SizeChanged;
                Storyboard_Create();
            }
        }

        /// <summary>
        /// Reacts to any property name the same way: it discards every child and re-adds all items
        /// in the model's enumeration order.
        /// </summary>
        private void MenuItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PART_RealMenuPanel.Children.Clear();
            foreach (UIElement item in this.MenuItem)
            {
                PART_RealMenuPanel.Children.Add(item);
            }
        }

        /// <summary>
        /// Runs once, on the menu scroller's first size change. Its auto (NaN) Height is replaced
        /// by the measured ActualHeight, which gives the storyboard a fixed number to animate.
        /// Example: ActualHeight 48 gives Height 48, extend animates to 48 and collapse to 0.
        /// Children[0] is the menu animation because Storyboard_Create adds it first. Unsubscribing
        /// keeps later resizes from moving the target.
        /// </summary>
        private void PART_MenuPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PART_MenuPanel.Height = PART_MenuPanel.ActualHeight;
            PART_MenuPanel.VerticalAlignment = VerticalAlignment.Bottom;

            DoubleAnimation da = this.Extend_ST.Children[0] as DoubleAnimation;
            da.To = PART_MenuPanel.Height;
            PART_MenuPanel.SizeChanged -= PART_MenuPanel_SizeChanged;

            // When the banner's height is also pinned, both parts have fixed heights, and
            // whichever handler runs second bottom-aligns the outer grids. Their bottom edges then
            // stay in place while the animated heights change.
            if (!double.IsNaN(PART_BanerPanel.Height))
            {
                Grid Part_Main = this.GetTemplateChild("PART_Main") as Grid;
                Part_Main.VerticalAlignment = VerticalAlignment.Bottom;
                Grid Part_Panel = this.GetTemplateChild("PART_Panel") as Grid;
                Part_Panel.VerticalAlignment = VerticalAlignment.Bottom;
            }
        }

        /// <summary>
        /// Mirror of the menu handler for the banner grid. Children[1] is the banner animation,
        /// added second in Storyboard_Create.
        /// </summary>
        private void PART_BanerPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PART_BanerPanel.Height = PART_BanerPanel.ActualHeight;
            PART_BanerPanel.VerticalAlignment = VerticalAlignment.Bottom;

            DoubleAnimation da = this.Extend_ST.Children[1] as DoubleAnimation;
            da.To = PART_BanerPanel.Height;
            PART_BanerPanel.SizeChanged -= PART_BanerPanel_SizeChanged;

            if (!double.IsNaN(PART_MenuPanel.Height))
            {
                Grid Part_Main = this.GetTemplateChild("PART_Main") as Grid;
                Part_Main.VerticalAlignment = VerticalAlignment.Bottom;
                Grid Part_Panel = this.GetTemplateChild("PART_Panel") as Grid;
                Part_Panel.VerticalAlignment = VerticalAlignment.Bottom;
            }
        }

        /// <summary>
        /// Up always extends, Down always collapses, and Return or Space toggles. Each marks the
        /// key handled and keeps focus on the grid so the next key also lands here; any other key
        /// passes through untouched.
        /// </summary>
        private void PART_Extend_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                IsExtend = true;
                e.Handled = true;
                Keyboard.Focus(PART_Extend);
            }
            if (e.Key == Key.Down)
            {
                IsExtend = false;
                e.Handled = true;
                Keyboard.Focus(PART_Extend);
            }
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                IsExtend = !IsExtend;
                e.Handled = true;
                Keyboard.Focus(PART_Extend);
            }
        }

        /// <summary>
        /// Toggles on every press and moves keyboard focus to the grid so the arrow and toggle keys
        /// work right after a click. The event is not marked handled.
        /// </summary>
        private void PART_Extend_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsExtend = !IsExtend;
            Keyboard.Focus(PART_Extend);
        }

        /// <summary>
        /// Builds four 0.3-second Height animations, an extend and a collapse one for each part.
        /// The collapse pair always targets 0. The extend pair has no To until the SizeChanged
        /// handlers set it. Child order matters: index 0 is the menu scroller and index 1 the
        /// banner grid. Subscribing to its own routed events lets IsExtend changes drive the
        /// animations.
        /// </summary>
        private void Storyboard_Create()
        {
            Extend_ST = new Storyboard();
            Collapse_ST = new Storyboard();

            DoubleAnimation da_MenuPanel_ExtendH = new DoubleAnimation();
            DoubleAnimation da_MenuPanel_CollapseH = new DoubleAnimation();
            DoubleAnimation da_BannerPanel_ExtendH = new DoubleAnimation();
            DoubleAnimation da_BannerPanel_CollapseH = new DoubleAnimation();


            Duration d = new Duration(TimeSpan.FromSeconds(0.3));
            da_MenuPanel_ExtendH.Duration = d;
            da_MenuPanel_CollapseH.Duration = d;
            da_BannerPanel_ExtendH.Duration = d;
            da_BannerPanel_CollapseH.Duration = d;

            Extend_ST.Children.Add(da_MenuPanel_ExtendH);
            Extend_ST.Children.Add(da_BannerPanel_ExtendH);
            Collapse_ST.Children.Add(da_MenuPanel_CollapseH);
            Collapse_ST.Children.Add(da_BannerPanel_CollapseH);

            Storyboard.SetTarget(da_MenuPanel_ExtendH, this.PART_MenuPanel);
            Storyboard.SetTarget(da_MenuPanel_CollapseH, this.PART_MenuPanel);
            Storyboard.SetTarget(da_BannerPanel_ExtendH, this.PART_BanerPanel);
            Storyboard.SetTarget(da_BannerPanel_CollapseH, this.PART_BanerPanel);

            Storyboard.SetTargetProperty(da_MenuPanel_ExtendH, new PropertyPath("(FrameworkElement.Height)"));
            Storyboard.SetTargetProperty(da_MenuPanel_CollapseH, new PropertyPath("(FrameworkElement.Height)"));
            Storyboard.SetTargetProperty(da_BannerPanel_ExtendH, new PropertyPath("(FrameworkElement.Height)"));
            Storyboard.SetTargetProperty(da_BannerPanel_CollapseH, new PropertyPath("(FrameworkElement.Height)"));

            da_MenuPanel_CollapseH.To = 0;
            da_BannerPanel_CollapseH.To = 0;

            this.Extend += Extend_Storyboard;
            this.Collapse += Collapse_Storyboard;
        }

        /// <summary>
        /// Stopping the collapse storyboard first removes its hold on Height, so only one
        /// storyboard drives each part at a time.
        /// </summary>
        private void Extend_Storyboard(object sender, RoutedEventArgs e)
        {
            Collapse_ST.Stop();
            Extend_ST.Begin();
        }

        /// <summary>
        /// Same pattern as Extend_Storyboard, with the roles swapped.
        /// </summary>
        private void Collapse_Storyboard(object sender, RoutedEventArgs e)
        {
            Extend_ST.Stop();
            Collapse_ST.Begin();
        }

        /// <summary>
        /// Both stay null unless Orientation was Horizontal when the template was applied.
        /// </summary>
        internal Storyboard Extend_ST;
        internal Storyboard Collapse_ST;
    }
}
