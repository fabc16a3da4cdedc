/*
 * The program's services: frame navigation by page key, short messages over the main window and
 * the shutdown block while conversions run.
 */
using System;
using Infrastructure.ViewModel;

namespace Infrastructure.Navigation
{
    public interface IFrameNavigationService
    {
        void RegisterViewModel(string key, NavigationViewModel viewModel);

        void NavigateTo(string pageKey, object parameter = null);
    }
}

namespace Infrastructure.Service
{
    public interface IToastService
    {
        void Show(string text, TimeSpan duration);
    }

    public interface IBlockProgramShutdownService
    {
        void RegisterBlock(string reason);

        void UnregisterBlock();
    }
}
