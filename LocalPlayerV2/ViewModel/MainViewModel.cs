/*
 * An internal view model with an empty constructor and no state.
 */
namespace LocalPlayerV2.ViewModel
{
    internal class MainViewModel
    {
        public MainViewModel()
        {

        }
    }
}
