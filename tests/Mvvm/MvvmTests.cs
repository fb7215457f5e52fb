using System.Collections.ObjectModel;
using System.Linq;
using zalrator.Revit.Mvvm;
using zalrator.Revit.Mvvm.Utils;
using Xunit;

namespace zalrator.Tests.Mvvm
{
    public class MvvmTests
    {
        [Fact]
        public void CommandsOfAValueTypeCannotExecuteBeforeTheirParameterIsBound()
        {
            var relay = new RelayCommand<int>(_ => { }, i => i > 0);
            var async = new AsyncRelayCommand<int>(_ => System.Threading.Tasks.Task.CompletedTask, i => i > 0);
            Assert.Equal(new[] { false, true, false }, new[] { relay.CanExecute(null), relay.CanExecute((object)1), relay.CanExecute((object)0) });
            Assert.Equal(new[] { false, true, false }, new[] { async.CanExecute(null), async.CanExecute(1), async.CanExecute(0) });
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
