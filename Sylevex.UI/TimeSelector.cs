/*
 * A WPF time picker that shows a committed DateValue as the text DateString and lets the user
 * choose hour, minute and second from three lists in a popup. Picking from the lists builds a
 * pending value, tempDateTime, and previews it in DateString without touching DateValue. The OK
 * button copies the pending value into DateValue and raises DateValueChanged, while Cancel or the
 * popup losing focus put DateString back to the committed value. OnDateValueChanged keeps Hour,
 * Minute, Second, DateString and the pending value in step with DateValue whenever it changes.
 */
namespace Sylevex.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// TimeSelector.xaml 的交互逻辑
    /// </summary>
    public partial class TimeSelector : UserControl
    {
        /// <summary>
        /// Pending selection. It is reset from DateValue in Initial and on every DateValue change,
        /// rebuilt in TimeList_SelectionChanged, and becomes DateValue only in btnOk_Click.
        /// </summary>
        private DateTime tempDateTime;

        /// <summary>
        /// Gets or sets StringFormat.
        /// </summary>
        public string StringFormat { get; set; } = "HH:mm:ss";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TimeSelector()
        {
            this.InitializeComponent();

            // The registered default is the DateTime.Now read once at type initialization, so the
            // callback runs only if this new reading differs; Initial then sets the same fields
            // directly, so the control is in sync either way.
            this.DateValue = DateTime.Now;
            // Initial must run after DateValue is set, because it reads DateValue to choose the
            // starting Hour, Minute and Second.
            this.Initial();
        }

        /// <summary>
        /// DateValueChanged event.
        /// </summary>
        public event EventHandler DateValueChanged;

        /// <summary>
        /// Gets the timecollection. Read only.
        /// </summary>
        public ObservableCollection<int> Hours { get; protected set; }

        /// <summary>
        /// Gets the Minutecollection. Read only.
        /// </summary>
        public ObservableCollection<int> Minutes { get; protected set; }

        /// <summary>
        /// Gets the Secondscollection. Read only.
        /// </summary>
        public ObservableCollection<int> Seconds { get; protected set; }

        /// <summary>
        /// Gets or sets DateTime Value
        /// </summary>
        public DateTime DateValue
        {
            get { return (DateTime)GetValue(DateValueProperty); }
            set { SetValue(DateValueProperty, value); }
        }

        /// <summary>
        /// The dependency property matching DateValue.
        /// </summary>
        public static readonly DependencyProperty DateValueProperty =
            DependencyProperty.Register("DateValue", typeof(DateTime), typeof(TimeSelector),
                new PropertyMetadata(DateTime.Now, new PropertyChangedCallback(OnDateValueChanged)));

        private static void OnDateValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ct = d as TimeSelector;
            if (ct == null) return;

            // An outside change to DateValue discards any selection still pending in the popup.
            ct.tempDateTime = ct.DateValue;

            ct.Hour = ct.DateValue.Hour;
            ct.Minute = ct.DateValue.Minute;
            ct.Second = ct.DateValue.Second;

            // StringFormat is read at the time of the change, so assigning StringFormat later does
            // not reformat the text until DateValue or a selection changes again.
            ct.DateString = ct.DateValue.ToString(ct.StringFormat);
        }

        /// <summary>
        /// Gets or sets DateTime String that show on the select control
        /// </summary>
        public string DateString
        {
            get { return (string)GetValue(DateStringProperty); }
            set { SetValue(DateStringProperty, value); }
        }

        /// <summary>
        /// The dependency property matching DateString.
        /// </summary>
        public static readonly DependencyProperty DateStringProperty =
            DependencyProperty.Register("DateString", typeof(string), typeof(TimeSelector),
                new PropertyMetadata("00:00:00"));

        /// <summary>
        /// Gets or sets Hours.
        /// </summary>
        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set
            {
                SetValue(HourProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Hour.
        /// </summary>
        public static readonly DependencyProperty HourProperty =
            DependencyProperty.Register("Hour", typeof(int), typeof(TimeSelector),
                new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets Minutes.
        /// </summary>
        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set
            {
                SetValue(MinuteProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Minute.
        /// </summary>
        public static readonly DependencyProperty MinuteProperty =
            DependencyProperty.Register("Minute", typeof(int), typeof(TimeSelector),
                new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets Second.
        /// </summary>
        public int Second
        {
            get { return (int)GetValue(SecondProperty); }
            set
            {
                SetValue(SecondProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Second.
        /// </summary>
        public static readonly DependencyProperty SecondProperty =
            DependencyProperty.Register("Second", typeof(int), typeof(TimeSelector),
                new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets whether to show the HourList .
        /// </summary>
        public Visibility HourVisible
        {
            get { return (Visibility)GetValue(HourVisibleProperty); }
            set
            {
                SetValue(HourVisibleProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching HourVisible.
        /// </summary>
        public static readonly DependencyProperty HourVisibleProperty =
            DependencyProperty.Register("HourVisible", typeof(Visibility), typeof(TimeSelector),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets whether to show the MinuteList .
        /// </summary>
        public Visibility MinuteVisible
        {
            get { return (Visibility)GetValue(MinuteVisibleProperty); }
            set
            {
                SetValue(MinuteVisibleProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching MinuteVisible.
        /// </summary>
        public static readonly DependencyProperty MinuteVisibleProperty =
            DependencyProperty.Register("MinuteVisible", typeof(Visibility), typeof(TimeSelector),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets whether to show the SecondList .
        /// </summary>
        public Visibility SecondVisible
        {
            get { return (Visibility)GetValue(SecondVisibleProperty); }
            set
            {
                SetValue(SecondVisibleProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching SecondVisible.
        /// </summary>
        public static readonly DependencyProperty SecondVisibleProperty =
            DependencyProperty.Register("SecondVisible", typeof(Visibility), typeof(TimeSelector),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Fills the choice lists with 0 to 23 hours and 0 to 59 minutes and seconds, then selects
        /// the parts of the current DateValue and formats the text.
        /// </summary>
        private void Initial()
        {
            tempDateTime = this.DateValue;

            var hours = new List<int>();
            for (var i = 0; i < 24; i++)
            {
                hours.Add(i);
            }

            this.Hours = new ObservableCollection<int>(hours);
            this.Hour = this.DateValue.Hour;

            var minutes = new List<int>();
            for (var i = 0; i < 60; i++)
            {
                minutes.Add(i);
            }

            this.Minutes = new ObservableCollection<int>(minutes);
            this.Minute = this.DateValue.Minute;

            var seconds = new List<int>();
            for (var i = 0; i < 60; i++)
            {
                seconds.Add(i);
            }

            this.Seconds = new ObservableCollection<int>(seconds);
            this.Second = this.DateValue.Second;

            this.DateString = this.DateValue.ToString(this.StringFormat);
        }

        private void PART_Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Closes the popup and restores the text from the committed DateValue, so a previewed
        /// selection is no longer shown.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = false;

            DateString = this.DateValue.ToString(this.StringFormat);
        }

        /// <summary>
        /// Confirms the pending selection.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            PART_Popup.IsOpen = false;

            // When the value differs, the change callback updates Hour, Minute, Second and
            // DateString.
            this.DateValue = tempDateTime;

            // Raised on every OK click, even when tempDateTime equals DateValue and no property
            // change happened.
            this.DateValueChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raises Click on the toggle button so that its Click handlers run as if it had been
        /// clicked; raising the routed event this way does not change the toggle's IsChecked.
        /// </summary>
        private void PART_TextBox_GotMouseCapture(object sender, MouseEventArgs e)
        {
            PART_ToggleButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        private void TimeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the date of DateValue and takes only the time from Hour, Minute and Second,
            // which must already hold the new list selection when this runs. Example: DateValue at
            // 08:15:30 and hour 21 picked gives the same day at 21:15:30 and, with the default
            // format, the text "21:15:30".
            tempDateTime = new DateTime(this.DateValue.Year, this.DateValue.Month, this.DateValue.Day, this.Hour, this.Minute, this.Second);
            DateString = tempDateTime.ToString(this.StringFormat);

            var selector = sender as Selector;

            // Scrolls the list so that the newly selected entry stays visible; other Selector
            // types are left as they are.
            if (selector is ListBox)
            {
                (selector as ListBox).ScrollIntoView(selector.SelectedItem);
            }
        }

        /// <summary>
        /// Reverts only the displayed text; the pending tempDateTime is kept until DateValue
        /// changes or a new selection is made.
        /// </summary>
        private void PART_Popup_LostFocus(object sender, RoutedEventArgs e)
        {
            DateString = this.DateValue.ToString(this.StringFormat);
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens only when closed. Resetting Hour, Minute and Second first drops a selection
            // that was cancelled earlier, so the lists show the committed time.
            if (!PART_Popup.IsOpen)
            {
                this.Hour = this.DateValue.Hour;
                this.Minute = this.DateValue.Minute;
                this.Second = this.DateValue.Second;
                PART_Popup.IsOpen = true;
                // Focusing the popup allows its LostFocus handler to run when focus later moves
                // away.
                PART_Popup.Focus();
            }
        }

        private void PART_TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// On every opening, brings each list's selected entry into view, because the lists may
        /// have been scrolled elsewhere or reset while the popup was closed.
        /// </summary>
        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            hour_List.ScrollIntoView(hour_List.SelectedItem);
            minute_List.ScrollIntoView(minute_List.SelectedItem);
            second_List.ScrollIntoView(second_List.SelectedItem);
        }
    }
}
