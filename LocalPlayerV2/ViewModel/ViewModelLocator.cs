/*
 * Creates the FileTreeViewModel on first access and returns that same instance on every later
 * access through this locator.
 */
namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 用于统一创建ViewModel
    /// </summary>
    public class ViewModelLocator 
    {
        /// <summary>
        /// 左侧文件树
        /// </summary>
        private FileTreeViewModel fileTreeViewModel;

        public FileTreeViewModel FileTreeViewModel
        {
            get
            {
                // The instance is created lazily, only when first read.
                if (fileTreeViewModel == null)
                {
                    fileTreeViewModel = new FileTreeViewModel();

                }
                return this.fileTreeViewModel;
            }
        }

    }
}
