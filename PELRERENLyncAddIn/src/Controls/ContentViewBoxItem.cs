/*
 * Provides a templated command item for the bottom menu panel whose state is driven by a
 * ContentViewItemViewModel. Setting ViewModel two-way binds the item's IsSelected, Visibility and
 * IsEnabled to the model's IsSelected, IsVisibility and IsEnable. A left mouse press or a
 * Space/Return key on the template's PART_Button raises Click and then sets IsSelected to true.
 * Any real IsSelected change raises Selected or UnSelected, and the binding writes the new value
 * back to the model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using PELREREN.Lync.AddIn.ViewModels;

namespace PELREREN.Lync.AddIn.Controls
{
    /// <summary>
    /// BottomMenuPanel中命令Item
    /// </summary>
    [Localizability(LocalizationCategory.ListBox)]
    public sealed class ContentViewBoxItem : Control
    {
        /// <summary>
        /// Raised before IsSelected is set, so Click handlers still see the previous selection
        /// state.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContentViewBoxItem));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Raised only from IsSelectedChanged, that is on a real change. Clicking an already
        /// selected item raises Click but not Selected.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContentViewBoxItem));

        public event RoutedEventHandler Selected
        {
            add { AddHandler(SelectedEvent, value); }
            remove { RemoveHandler(SelectedEvent, value); }
        }

        public static readonly RoutedEvent UnSelectedEvent =
            EventManager.RegisterRoutedEvent("UnSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContentViewBoxItem));

        public event RoutedEventHandler UnSelected
        {
            add { AddHandler(UnSelectedEvent, value); }
            remove { RemoveHandler(UnSelectedEvent, value); }
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ContentViewItemViewModel), typeof(ContentViewBoxItem),
            new FrameworkPropertyMetadata(null, ViewModelChanged));

        /// <summary>
        /// Builds fresh bindings whose Source is the new model. SetBinding replaces the previous
        /// binding on each property, so a replaced model no longer drives this item.
        /// </summary>
        private static void ViewModelChanged(DependencyObject o,
        DependencyPropertyChangedEventArgs e)
        {
            ContentViewBoxItem item = (ContentViewBoxItem)o;
            Binding IsSelectedBinding = new Binding("IsSelected");
            IsSelectedBinding.Source = e.NewValue;
            IsSelectedBinding.Mode = BindingMode.TwoWay;
            // TwoWay lets IsSelected = true from a click flow back into the model. Changes the
            // model reports also flow in and raise Selected or UnSelected here.
            item.SetBinding(ContentViewBoxItem.IsSelectedProperty, IsSelectedBinding);

            Binding binding_Visibility = new Binding("IsVisibility");
            binding_Visibility.Source = e.NewValue;
            binding_Visibility.Mode = System.Windows.Data.BindingMode.TwoWay;
            item.SetBinding(UIElement.VisibilityProperty, binding_Visibility);

            Binding binding_IsEnable = new Binding("IsEnable");
            binding_IsEnable.Source = e.NewValue;
            binding_IsEnable.Mode = System.Windows.Data.BindingMode.TwoWay;
            item.SetBinding(UIElement.IsEnabledProperty, binding_IsEnable);

        }

        /// <summary>
        /// ViewBox部分视图模型
        /// </summary>
        public ContentViewItemViewModel ViewModel
        {
            get { return (ContentViewItemViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// This template property and the selector below are never read by the class; each defaults
        /// to null.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty =
             DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentViewBoxItem),
               new FrameworkPropertyMetadata(null));

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty ContentTemplateSelectorProperty =
          DependencyProperty.Register("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(ContentViewBoxItem),
            new FrameworkPropertyMetadata(null));

        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so a new item is unselected until its model or a click says
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ContentViewBoxItem),
            new FrameworkPropertyMetadata(false, IsSelectedChanged));

        private static void IsSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ContentViewBoxItem item = (ContentViewBoxItem)o;
            if ((bool)e.NewValue)
            {
                item.RaiseEvent(new RoutedEventArgs(ContentViewBoxItem.SelectedEvent));
            }
            else
            {
                item.RaiseEvent(new RoutedEventArgs(ContentViewBoxItem.UnSelectedEvent));
            }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type so the theme style supplies the template that
        /// contains PART_Button.
        /// </summary>
        static ContentViewBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentViewBoxItem),
                new FrameworkPropertyMetadata(typeof(ContentViewBoxItem)));
        }

        /// <summary>
        /// Null until OnApplyTemplate looks it up.
        /// </summary>
        internal FrameworkElement PART_Button;

        /// <summary>
        /// Input is hooked on PART_Button rather than on the control itself, so only presses inside
        /// that part count.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_Button = this.GetTemplateChild("PART_Button") as FrameworkElement;
            PART_Button.KeyDown += PART_Button_KeyDown;
            PART_Button.MouseLeftButtonDown += PART_Button_MouseLeftButtonDown;
        }

        /// <summary>
        /// Focuses the part first so later Space/Return presses reach PART_Button_KeyDown. Handled
        /// stops this mouse press from bubbling further.
        /// </summary>
        private void PART_Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.Focus(PART_Button);
            this.RaiseEvent(new RoutedEventArgs(ContentViewBoxItem.ClickEvent));
            IsSelected = true;
            e.Handled = true;
        }

        /// <summary>
        /// Mirrors the mouse path for Space and Return, except that focus is not moved. Other keys
        /// are left unhandled.
        /// </summary>
        private void PART_Button_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                this.RaiseEvent(new RoutedEventArgs(ContentViewBoxItem.ClickEvent));
                IsSelected = true;
                e.Handled = true;
            }
        }
    }
}
