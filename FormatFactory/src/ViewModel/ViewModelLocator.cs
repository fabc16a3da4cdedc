/*
 * Registers the program's services and view models with MVVM Light's SimpleIoc and hands the
 * views their view models. Instance is created on first use, before any view binds to it; every
 * view model is a single shared instance, so a page keeps its state across navigations.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Infrastructure.Navigation;
using Infrastructure.Service;

namespace FormatFactory.ViewModel
{
    public class ViewModelLocator
    {
        /// <summary>
        /// The one locator the views bind to through x:Static.
        /// </summary>
        public static ViewModelLocator Instance { get; } = new ViewModelLocator();

        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<IFrameNavigationService, FrameNavigationService>();
            SimpleIoc.Default.Register<IToastService, ToastService>();
            SimpleIoc.Default.Register<IBlockProgramShutdownService, BlockProgramShutdownService>();

            SimpleIoc.Default.Register<AudioConvertViewModel>();
            SimpleIoc.Default.Register<ComplaintsViewModel>();
            SimpleIoc.Default.Register<ConvertPageViewModel>();
        }

        public IFrameNavigationService Navigation => ServiceLocator.Current.GetInstance<IFrameNavigationService>();

        public AudioConvertViewModel AudioConvert => ServiceLocator.Current.GetInstance<AudioConvertViewModel>();

        public ComplaintsViewModel Complaints => ServiceLocator.Current.GetInstance<ComplaintsViewModel>();

        public ConvertPageViewModel ConvertPage => ServiceLocator.Current.GetInstance<ConvertPageViewModel>();
    }
}
