using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using zalrator.Windows.Controls.Data;
using zalrator.Windows.Controls.Extensions;
using zalrator.Windows.Data;
using Xunit;

namespace zalrator.Tests.WindowsControls
{
    // No WPF type is named here: WPF does not exist under Mono.
    public class WindowsControlsTests
    {
        public class FamilyInfo : INotifyPropertyChanged
        {
            private int maximumD = 32;
            public event PropertyChangedEventHandler PropertyChanged;

            [Display(Name = "Family Minimal D", Description = "The minimal D value in the Family")]
            public int MinimalD { get; set; }

            [DisplayName("Family Maximum D"), Description("The maximum D value in the Family")]
            public int MaximumD
            {
                get => maximumD;
                set { maximumD = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaximumD))); }
            }
        }

        [Fact]
        public void PropertyInfoDataReadsWritesAndNotifiesThePropertyOfItsObject()
        {
            var info = new FamilyInfo();
            var datas = PropertyInfoDataUtils.GetPropertyDatas(info);
            Assert.Equal(new[] { "Family Minimal D", "Family Maximum D" }, datas.Select(e => e.Name));
            var maximum = (PropertyInfoData<int>)datas[1];
            Assert.Equal("The maximum D value in the Family", maximum.ToolTip);
            Assert.Equal(32, datas[1].Value);

            var changed = new List<string>();
            maximum.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            datas[1].Value = "40";
            Assert.Equal(40, info.MaximumD);
            Assert.Contains("Value", changed);

            changed.Clear();
            info.MaximumD = 12;
            Assert.Equal(new[] { "Value" }, changed);
            Assert.Equal(12, maximum.Value);
        }

        [Fact]
        public void PropertyDataCollectionConvertsAndNotifiesAValueSetThroughIPropertyData()
        {
            var data = new PropertyDataCollection<int> { Name = "D" };
            data.Values.Add(1);
            data.Values.Add(2);
            var changed = new List<string>();
            data.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            ((IPropertyData)data).Value = "2";
            Assert.Equal(2, data.Value);
            Assert.Contains("Value", changed);
            Assert.Equal(2, ((IPropertyDataCollection)data).Values.Count);
        }
    }
}
