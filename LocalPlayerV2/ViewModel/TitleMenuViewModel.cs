/*
 * An empty view model that has only a parameterless constructor.
 */
namespace LocalPlayerV2.ViewModel
{
    public class TitleMenuViewModel : Sylevex.MVVM.Common.ViewModelBase
    {
        public TitleMenuViewModel()
        {
        }
    }
}
