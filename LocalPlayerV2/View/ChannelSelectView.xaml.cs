/*
 * Channel picker overlay that lists ChannelInfos with a tri-state select-all box. It hides itself
 * through Visibility.Collapsed on back or play, and on play hands the whole list to the bound
 * PlayCommand. IsCheckAll is recomputed from the items when the list is replaced and, through
 * SingleCheckCommand, after an item is toggled; CheckAllCommand pushes IsCheckAll down to every
 * item.
 */
using LocalPlayerV2.Models;
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// ChannelSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelSelectView : UserControl
    {
        public ChannelSelectView()
        {
            // These commands are plain properties without change notification, so they are
            // assigned before InitializeComponent, where the bindings declared in the XAML are
            // created.
            CheckAllCommand = new BaseCommand(CheckAll);
            SingleCheckCommand = new BaseCommand(SingleCheck);

            InitializeComponent();
        }

        // Using a DependencyProperty as the backing store for PlayCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PlayCommandProperty =
            DependencyProperty.Register("PlayCommand", typeof(ICommand), typeof(ChannelSelectView), new PropertyMetadata(null));

        public ICommand PlayCommand
        {
            get { return (ICommand)GetValue(PlayCommandProperty); }
            set { SetValue(PlayCommandProperty, value); }
        }

        public ICommand CheckAllCommand { get; set; }
        public ICommand SingleCheckCommand { get; set; }

        // Using a DependencyProperty as the backing store for IsCheckAll.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsCheckAllProperty =
            DependencyProperty.Register("IsCheckAll", typeof(bool?), typeof(ChannelSelectView), new PropertyMetadata(false, OnCheckAllChanged));

        public bool? IsCheckAll
        {
            get { return (bool?)GetValue(IsCheckAllProperty); }
            set { SetValue(IsCheckAllProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ChannelInfos.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChannelInfosProperty =
            DependencyProperty.Register("ChannelInfos", typeof(IList<ChannelInfoViewModel>), typeof(ChannelSelectView), new PropertyMetadata(null, OnChannelInfoChanged));

        private static void OnCheckAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public IList<ChannelInfoViewModel> ChannelInfos
        {
            get { return (IList<ChannelInfoViewModel>)GetValue(ChannelInfosProperty); }
            set { SetValue(ChannelInfosProperty, value); }
        }

        /// <summary>
        /// Maps the checked count to IsCheckAll: all checked gives true, none gives false, anything
        /// between gives null; e.g. 2 of 5 gives null. An empty list has 0 of 0 and gives true. As
        /// a property callback it runs only when the list object is replaced, not when an item's
        /// IsCheck changes.
        /// </summary>
        private static void OnChannelInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChannelSelectView channelSelectView = d as ChannelSelectView;
            if (channelSelectView?.ChannelInfos is null)
            {
                return;
            }

            int checkNumber = channelSelectView.ChannelInfos.Count(p => p.IsCheck);
            if (checkNumber == channelSelectView.ChannelInfos.Count)
            {
                channelSelectView.IsCheckAll = true;
            }
            else if (checkNumber == 0)
            {
                channelSelectView.IsCheckAll = false;
            }
            else
            {
                channelSelectView.IsCheckAll = null;
            }
        }

        public PlaySourceType PlaySourceType { get; set; }

        public DeviceDateInfo DeviceDateInfo { get; set; }

        // Using a DependencyProperty as the backing store for PlaySourceName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PlaySourceNameProperty =
            DependencyProperty.Register("PlaySourceName", typeof(string), typeof(ChannelSelectView), new PropertyMetadata(null));

        public string PlaySourceName
        {
            get { return (string)GetValue(PlaySourceNameProperty); }
            set { SetValue(PlaySourceNameProperty, value); }
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            // Back only hides the view; ChannelInfos and the checks are kept.
            Visibility = Visibility.Collapsed;
        }

        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ChannelInfos is null)
            {
                return;
            }
            // At least one checked channel is required; the view is hidden and then the full list,
            // unchecked items included, goes to PlayCommand.
            int count = ChannelInfos.Count(p => p.IsCheck);
            if (count == 0)
            {
                // This warning is a fixed literal, not a resource lookup.
                MessageBox.Show("请选择至少一个通道！");
                return;
            }
            Visibility = Visibility.Collapsed;
            PlayCommand?.Execute(ChannelInfos);
        }

        /// <summary>
        /// Null is the mixed state and is left as it is; true or false is copied onto every
        /// channel.
        /// </summary>
        private void CheckAll(object obj)
        {
            if (IsCheckAll == null)
            {
                return;
            }

            if (ChannelInfos == null)
            {
                return;
            }
            //操作按钮,设置其他都为同样结果
            foreach (var channelInfo in ChannelInfos)
            {
                channelInfo.IsCheck = IsCheckAll.Value;
            }
        }

        private void SingleCheck(object obj)
        {
            // The handler ignores its event args, so a default value is enough to rerun the count.
            OnChannelInfoChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private void chkItem_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
