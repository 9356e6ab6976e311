// 替身：DevExpress.XtraNavBar.NavBarGroup，只保存导航组的客户区高度。
namespace DevExpress.XtraNavBar
{
    public class NavBarGroup
    {
        /// <summary>
        /// The value is only stored here, while in DevExpress it sets the height of the group's
        /// client area.
        /// </summary>
        public int GroupClientHeight { get; set; }
    }
}
