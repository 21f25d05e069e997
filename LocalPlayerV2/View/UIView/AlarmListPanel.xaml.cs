/*
 * Shows a list of alarm records and a set of alarm types to filter them by. AlarmInfos, AlarmTypes
 * and SelectedAlarmType are dependency properties whose setters marshal onto the UI thread. A
 * collection-view filter keeps only records whose AlarmName equals the selected type's name. A tab
 * selection change refreshes the list view so the filter runs again against the current selection.
 */
using LocalPlayerV2.ViewModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// AlarmListPanel.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmListPanel : UserControl
    {
        public AlarmListPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 报警信息列表
        /// </summary>
        public static readonly DependencyProperty AlarmInfosProperty =
            DependencyProperty.Register("AlarmInfos", typeof(IEnumerable<AlarmInfoViewModel>), typeof(AlarmListPanel));

        /// <summary>
        /// 报警信息筛选类型
        /// </summary>
        public static readonly DependencyProperty AlarmTypesProperty =
            DependencyProperty.Register("AlarmTypes", typeof(IEnumerable<AlarmTypeViewModel>), typeof(AlarmListPanel));

        /// <summary>
        /// 当前选中的报警类型
        /// </summary>
        public static readonly DependencyProperty SelectedAlarmTypeProperty =
            DependencyProperty.Register("SelectedAlarmType", typeof(AlarmTypeViewModel), typeof(AlarmListPanel));

        /// <summary>
        /// 报警列表
        /// </summary>
        public IEnumerable<AlarmInfoViewModel> AlarmInfos
        {
            get { return (IEnumerable<AlarmInfoViewModel>)GetValue(AlarmInfosProperty); }
            set { Dispath(AlarmInfosProperty, value); }
        }

        /// <summary>
        /// 报警类型
        /// </summary>
        public IEnumerable<AlarmTypeViewModel> AlarmTypes
        {
            get { return (IEnumerable<AlarmTypeViewModel>)GetValue(AlarmTypesProperty); }
            set { Dispath(AlarmTypesProperty, value); }
        }

        /// <summary>
        /// 当前选中的报警类型
        /// </summary>
        public AlarmTypeViewModel SelectedAlarmType
        {
            get { return (AlarmTypeViewModel)GetValue(SelectedAlarmTypeProperty); }
            set { Dispath(SelectedAlarmTypeProperty, value); }
        }


        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // No selection, or the type whose AlarmKey is "All", lets every record through without
            // looking at it.
            if (SelectedAlarmType == null || SelectedAlarmType.AlarmKey == "All")
            {
                e.Accepted = true;
                return;
            }

            AlarmInfoViewModel alarmInfoViewModel = e.Item as AlarmInfoViewModel;

            // Items that are not AlarmInfoViewModel are kept rather than hidden.
            if (alarmInfoViewModel == null)
            {
                e.Accepted = true;
                return;
            }

            // Matching is by AlarmName, not AlarmKey: with SelectedAlarmType.AlarmName "A", a
            // record named "A" is kept and one named "B" is hidden.
            if (alarmInfoViewModel.AlarmName == SelectedAlarmType.AlarmName)
            {
                e.Accepted = true;
                return;
            }
            
            e.Accepted = false;
        }

        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            Dispatcher.Invoke(() => SetValue(dependencyProperty, value));
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes a selection does nothing.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            // The filter is only re-evaluated on Refresh, so setting SelectedAlarmType alone does
            // not re-filter. This refresh is what applies it, and only when the ItemsSource is a
            // ListCollectionView.
            ListCollectionView listCollectionView = alarmListView.ItemsSource as ListCollectionView;
            if (listCollectionView != null)
            {
                //刷新，重新筛选
                listCollectionView.Refresh();
            }
        }
    }
}
