// Stand-in for the Novel host: its image window, which draws the controller's NovelInstance as a plain grayscale bitmap.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NovelImageObjectNS;

namespace NovelImageInterface
{
    public interface INovelGeneralDrawingController
    {
        void SetDrawingObject(object obj);
    }

    public interface INovelGeneralDrawingWnd
    {
        void SetDrawingController(INovelGeneralDrawingController controller, bool bDrawEverywhere);

        void MoveDrawingWnd(double x, double y, double width, double height);

        void InvalidateDrawingWnd();
    }

    public class NovelImageController : INovelGeneralDrawingController
    {
        public object DrawingObject { get; private set; }

        public void SetDrawingObject(object obj)
        {
            DrawingObject = obj;
        }
    }

    public class NovelImageWindow : UserControl, INovelGeneralDrawingWnd
    {
        private NovelImageController m_controller = null;
        private Image m_image = new Image();

        public NovelImageWindow()
        {
            this.Content = m_image;
        }

        public void SetDrawingController(INovelGeneralDrawingController controller, bool bDrawEverywhere)
        {
            m_controller = controller as NovelImageController;
        }

        public void MoveDrawingWnd(double x, double y, double width, double height)
        {
            this.Margin = new Thickness(x, y, 0, 0);
            this.Width = width;
            this.Height = height;
        }

        public void InvalidateDrawingWnd()
        {
            NovelInstance instance = m_controller?.DrawingObject as NovelInstance;
            if (instance == null || instance.Width == 0 || instance.Height == 0)
            {
                m_image.Source = null;
                return;
            }
            bool gray8 = instance.GetBitsAllocated() == 8;
            // signed pixels are moved up by half their range (the sign bit flipped), so the lowest value draws black
            int flip = instance.IsSigned() ? (gray8 ? 0x80 : 0x8000) : 0;
            Array pixels = gray8 ? (Array)instance.GetPixelData<byte>().Select(p => (byte)(p ^ flip)).ToArray()
                : instance.GetPixelData<ushort>().Select(p => (ushort)(p ^ flip)).ToArray();
            m_image.Source = BitmapSource.Create(instance.Width, instance.Height, 96, 96, gray8 ? PixelFormats.Gray8 : PixelFormats.Gray16,
                null, pixels, instance.Width * (gray8 ? 1 : 2));
        }
    }
}
