/*
 * Hands out one ClipSourceService per locator, created on the first read of ClipSourceService and
 * returned again on later reads.
 */
using LocalPlayerV2.Service;
using Sylevex.Plugin.Contract;

namespace LocalPlayerV2
{
    public class ServiceLocator
    {
        private ClipSourceService clipSourceService;

        public IClipSourceService ClipSourceService
        {
            get
            {
                if (clipSourceService == null)
                {
                    clipSourceService = new ClipSourceService();
                }
                return clipSourceService;
            }
        }
    }
}
