using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using zalrator.Revit.Mvvm;
using zalrator.Revit.Mvvm.Utils;
using Xunit;

namespace zalrator.Tests.Mvvm
{
    public class MvvmTests
    {
        class Model : ObservableObject
        {
            string name;
            public string Name { get => name; set => Set(ref name, value); }
        }

        [Fact]
        public void SetRaisesPropertyChangedOnlyWhenTheValueChanges()
        {
            var model = new Model();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            model.Name = "a";
            model.Name = "a";
            Assert.Equal(new[] { "Name" }, changed);
        }

        [Fact]
        public void FilteredViewFollowsItsArgumentAndSourceAndOrderBySortsInPlace()
        {
            var source = new ObservableCollection<string> { "beta", "alpha", "gamma" };
            var view = new FilteredCollectionView<string>(source, (item, text) => string.IsNullOrEmpty(text) || item.Contains(text));
            var resets = 0;
            view.CollectionChanged += (s, e) => resets++;
            view.FilterArgument = "a";
            source.Add("delta");
            source.OrderBy(item => item);
            Assert.Equal(new[] { "alpha", "beta", "delta", "gamma" }, source);
            Assert.Equal(new[] { "alpha", "beta", "delta", "gamma" }, view.ToArray());
            view.FilterArgument = "mm";
            Assert.Equal(new[] { "gamma" }, view.ToArray());
            Assert.True(resets >= 3);
        }
    }
}
