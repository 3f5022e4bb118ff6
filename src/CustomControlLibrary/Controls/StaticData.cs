/*
 * Supplies shared appearance data for the controls: a constant path string and static brushes for
 * backgrounds and borders in normal, hover and pressed states. Each brush is built once when the
 * class is first used, so all readers of a field share one object until the field is reassigned.
 * The pressed brush is a vertical gradient: at angle 90 it runs from the darker gray at the top to
 * the near-white at the bottom.
 */
using System.Windows;
using System.Windows.Media;

namespace TALRORO.ControlLibrary.Controls
{
    /// <summary>
    /// This is a different class from the StaticData in Base; the namespace imports decide which
    /// one a caller sees.
    /// </summary>
    public class StaticData
    {
        /// <summary>
        /// Returns a fixed literal rather than looking up where the running assembly is.
        /// </summary>
        public static string GetAssemblyPath()
        {
            return "/CustomControlLibrary";
        }


        /// <summary>
        /// 普通内部画刷
        /// </summary>
        public static Brush NormalBgBrush = new SolidColorBrush(new Color()
        {
            A = 255,
            R = 242,
            G = 242,
            B = 242
        });

        /// <summary>
        /// 鼠标悬停内部画刷
        /// </summary>
        public static Brush EnterBgBrush = new SolidColorBrush(new Color()
        {
            A = 255,
            R = 194,
            G = 219,
            B = 242
        });

        /// <summary>
        /// 鼠标按下的内部画刷
        /// </summary>
        public static Brush PressBgBrush = new LinearGradientBrush(new Color()
        {
            A = 255,
            R = 173,
            G = 175,
            B = 180
        }, new Color()
        {
            A = 255,
            R = 237,
            G = 238,
            B = 240
        }, 90);

        /// <summary>
        /// 未选中边框色-画刷
        /// </summary>
        public static Brush NormalBdBrush = new SolidColorBrush(new Color()
        {
            A = 255,
            R = 148,
            G = 158,
            B = 178
        });

        /// <summary>
        /// 鼠标悬停边框色-画刷
        /// </summary>
        public static Brush EnterBdBrush = new SolidColorBrush(new Color()
        {
            A = 255,
            R = 115,
            G = 140,
            B = 190
        });

        /// <summary>
        /// 白色
        /// </summary>
        public static Brush WhiteBrush = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 透明色
        /// </summary>
        public static Brush TransparentBrush = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// 白色连接线颜色
        /// </summary>
        public static Brush CcccccBrush = new SolidColorBrush(Color.FromArgb(255, 204, 204, 204));

    }
}
