/*
 * WPF view that loads a stack of DICOM images as a 3D volume in a native VTK wrapper and shows
 * oblique slices cut from it. OpenDicom_Click reads the chosen files and packs every image's
 * pixels into one contiguous buffer, typed by the first image's sign and bit depth. It registers
 * that buffer with VTKInterface and keeps the returned handle, a pixel-type label and a slice
 * buffer size in fields. UpdateSlice_Click then reads the focus point, rotation axis and angle,
 * asks the wrapper for a slice of the matching pixel type, and hands the result to an image window
 * created in the constructor. The control is its own DataContext, so dimension and origin
 * properties notify bound controls when set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using NovelGeneralActivity;
using NovelProtocolInterface;
using NovelImageInterface;
using NovelGeneralFactoryNS;
using NovelUILib;
using NovelImageObjectNS;
using VTKInterface;

namespace ResliceShowActivity
{
    public partial class ResliceShow : UserControl, INovelActivityDisplayWidget, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; the setters
        /// below pass their own names explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // dimx
        private double dDimX;
        /// <summary>
        /// Volume size in voxels along x. OpenDicom_Click sets dimx, dimy and dimz from the first
        /// image's width and height and from the image count, and each setter raises
        /// PropertyChanged so anything bound to the control refreshes.
        /// </summary>
        public double dimx
        {
            get
            {
                return dDimX;
            }
            set
            {
                dDimX = value;
                OnPropertyChanged("dimx");
            }
        }

        // dimy
        private double dDimY;
        public double dimy
        {
            get
            {
                return dDimY;
            }
            set
            {
                dDimY = value;
                OnPropertyChanged("dimy");
            }
        }

        // dimz
        private double dDimZ;
        public double dimz
        {
            get
            {
                return dDimZ;
            }
            set
            {
                dDimZ = value;
                OnPropertyChanged("dimz");
            }
        }

        // origin x
        private double dOX;
        /// <summary>
        /// Only the constructor assigns the origin values, all to zero; like the dimensions,
        /// setting one raises PropertyChanged.
        /// </summary>
        public double ox
        {
            get
            {
                return dOX;
            }
            set
            {
                dOX = value;
                OnPropertyChanged("ox");
            }
        }

        // origin y
        private double dOY;
        public double oy
        {
            get
            {
                return dOY;
            }
            set
            {
                dOY = value;
                OnPropertyChanged("oy");
            }
        }

        // origin z
        private double dOZ;
        public double oz
        {
            get
            {
                return dOZ;
            }
            set
            {
                dOZ = value;
                OnPropertyChanged("oz");
            }
        }

        // focus x
        public double tx { get; set; }

        // focus y
        public double ty { get; set; }

        // focus z
        public double tz { get; set; }

        // axis x
        public double ax { get; set; }

        // axis y
        public double ay { get; set; }

        // axis z
        public double az { get; set; }

        // angle
        public double angle { get; set; }

        /// <summary>
        /// Set by ResliceShowActivity.Init right after it creates this control.
        /// </summary>
        public INovelActivity Activity { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Both are made in the constructor; the controller holds the object the window paints, and
        /// UpdateSlice_Click swaps that object to show each new slice.
        /// </summary>
        private INovelGeneralDrawingWnd m_drawingWnd = null;
        private INovelGeneralDrawingController m_drawingController = null;

        /// <summary>
        /// Handle returned by an addImageData_ call for the loaded volume; zero means nothing is
        /// loaded, and UpdateSlice_Click refuses to slice in that case.
        /// </summary>
        private Int64 m_Idx4DataSrc = 0;
        /// <summary>
        /// Pixel-type label written by OpenDicom_Click. It must equal one of the case labels in
        /// UpdateSlice_Click ("Byte", "SByte", "short", "ushort") or no slice is fetched. The
        /// initial "ushort" is not used for slicing, because the handle is still zero.
        /// </summary>
        private string m_pixelType = "ushort";
        /// <summary>
        /// Element count of each slice buffer, derived in OpenDicom_Click from the volume
        /// dimensions.
        /// </summary>
        private int m_safeBufferLen = 0;

        /// <summary>
        /// Defaults describe a rotation of zero about the z axis (0, 0, 1) through the point (0, 0,
        /// 0). They are assigned before DataContext is set to this control, so bindings read them
        /// when the context is attached.
        /// </summary>
        public ResliceShow()
        {
            this.dimx = 0.0;
            this.dimy = 0.0;
            this.dimz = 0.0;
            this.ox = 0.0;
            this.oy = 0.0;
            this.oz = 0.0;
            this.tx = 0.0;
            this.ty = 0.0;
            this.tz = 0.0;
            this.ax = 0.0;
            this.ay = 0.0;
            this.az = 1.0;
            this.angle = 0.0;

            InitializeComponent();
            this.DataContext = this;

            #region CreateImageWindow
            // Window and controller come from the shared factory by class name and are cast with
            // as; the window is then given the controller and hosted inside ImagePanel.
            m_drawingWnd = NovelGeneralFactory.Instance().CreateObject("NovelImageWindow") as NovelImageInterface.INovelGeneralDrawingWnd;
            m_drawingController = NovelGeneralFactory.Instance().CreateObject("NovelImageController") as INovelGeneralDrawingController;
            //if image window resource conflicts to activity, you can try to set false as parameter
            m_drawingWnd.SetDrawingController(m_drawingController, true); //this sentence can let display widget has ability to draw everywhere.
            ImagePanel.Children.Add(m_drawingWnd as UserControl);
            #endregion

        }

        #region INovelActivityDisplayWidget
        void INovelActivityDisplayWidget.UpdatePanel(string updateContent)
        {
        }

        private delegate void ShowDelegate();
        /// <summary>
        /// Off the UI thread, BeginInvoke queues the change and returns at once, so Visibility
        /// updates later on the dispatcher thread; on that thread the change is immediate. Hidden
        /// keeps the control's layout space, unlike Collapsed.
        /// </summary>
        public void Show(bool bShow)
        {
            if (Thread.CurrentThread != this.Dispatcher.Thread)
            {
                if (bShow)
                {
                    this.Dispatcher.BeginInvoke(new ShowDelegate(() =>
                    {
                        this.Visibility = Visibility.Visible;
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new ShowDelegate(() =>
                    {
                        this.Visibility = Visibility.Hidden;
                    }));
                }
            }
            else
            {
                if (bShow)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        private void ImagePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the drawing window filling ImagePanel at its new size; the null check covers a
            // resize arriving while the window is null.
            m_drawingWnd?.MoveDrawingWnd(0, 0, e.NewSize.Width, e.NewSize.Height);
        }

        private void UpdateSlice_Click(object sender, RoutedEventArgs e)
        {
            // Both are zero until OpenDicom_Click has loaded a volume, so clicking before then
            // does nothing.
            if (0 == m_safeBufferLen || 0 == m_Idx4DataSrc)
            {
                return;
            }

            // The focus point (tx, ty, tz), axis (ax, ay, az) and angle come from auto-properties
            // that raise no PropertyChanged, so values set from code are used here but not shown
            // in bound controls.
            double[] targetPos = new double[] { this.tx, this.ty, this.tz };
            double[] axis = new double[] { this.ax, this.ay, this.az };


            VTKInterface.VTKInterface.ImageDataPara datapara = new VTKInterface.VTKInterface.ImageDataPara();
            // Each slice becomes a new NovelInstance named with the current time in round-trip
            // ("O") format.
            NovelInstance sliceInstance = new NovelInstance(string.Format("{0:O}", DateTime.Now), null);
            int bytesReturn = 0;
            switch (m_pixelType)
            {
                // In every case the buffer holds m_safeBufferLen elements, and bytesInBuffer gives
                // that capacity in bytes: equal to the count for 8-bit types and double it for
                // 16-bit ones. The call fills the buffer and writes the slice's width and height
                // into datapara, which CreateImage then reads, cast to ushort.
                case "Byte":
                    datapara.bytesInBuffer = m_safeBufferLen;
                    byte[] buffer_uchar = new byte[m_safeBufferLen];
                    bytesReturn = VTKInterface.VTKInterface.getSlice_unsignedchar_(buffer_uchar, ref datapara, m_Idx4DataSrc, axis, angle, targetPos);
                    sliceInstance.CreateImage<byte>((ushort)datapara.dimX, (ushort)datapara.dimY, 8, 8, 7, false, buffer_uchar);
                    break;
                case "SByte":
                    datapara.bytesInBuffer = m_safeBufferLen;
                    sbyte[] buffer_char = new sbyte[m_safeBufferLen];
                    bytesReturn = VTKInterface.VTKInterface.getSlice_char_(buffer_char, ref datapara, m_Idx4DataSrc, axis, angle, targetPos);
                    sliceInstance.CreateImage<sbyte>((ushort)datapara.dimX, (ushort)datapara.dimY, 8, 8, 7, true, buffer_char);
                    break;
                case "short":
                    datapara.bytesInBuffer = m_safeBufferLen * 2;
                    short[] buffer_short = new short[m_safeBufferLen];
                    bytesReturn = VTKInterface.VTKInterface.getSlice_short_(buffer_short, ref datapara, m_Idx4DataSrc, axis, angle, targetPos);
                    sliceInstance.CreateImage<short>((ushort)datapara.dimX, (ushort)datapara.dimY, 16, 16, 15, true, buffer_short);
                    break;
                case "ushort":
                    datapara.bytesInBuffer = m_safeBufferLen * 2;
                    ushort[] buffer_ushort = new ushort[m_safeBufferLen];
                    bytesReturn = VTKInterface.VTKInterface.getSlice_unsignedshort_(buffer_ushort, ref datapara, m_Idx4DataSrc, axis, angle, targetPos);
                    sliceInstance.CreateImage<ushort>((ushort)datapara.dimX, (ushort)datapara.dimY, 16, 16, 15, false, buffer_ushort);
                    break;
                default:
                    break;
            }

            // Detaches and repaints the previous slice before attaching and repainting the new
            // one.
            m_drawingController.SetDrawingObject(null);
            m_drawingWnd.InvalidateDrawingWnd();

            m_drawingController.SetDrawingObject(sliceInstance);
            m_drawingWnd.InvalidateDrawingWnd();
        }

        private void Show3D_Click(object sender, RoutedEventArgs e)
        {
        }

        private void OpenDicom_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets one dialog pick every file of a series; images are stacked along z
            // in the order they are collected here.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            if (true == ofd.ShowDialog())
            {
                List<NovelInstance> instanceList = new List<NovelInstance>();
                List<NovelInstance> instancesAll = new List<NovelInstance>();
                foreach (string file in ofd.FileNames)
                {
                    // OpenDicomFile fills instanceList through ref, and its contents are appended
                    // to instancesAll after each file.
                    NovelStudyTree.Instance().OpenDicomFile(file, ref instanceList);
                    instancesAll.AddRange(instanceList);
                }
                // With no images the method returns before any field changes, so a previously
                // loaded volume stays in use.
                if (instancesAll.Count < 1)
                    return;

                // The slice buffer length is the squared diagonal of the volume in voxels, enough
                // for a square slice whose side is that diagonal. Example: 100 images of 512×512
                // give 262144 + 262144 + 10000 = 534288 elements.
                m_safeBufferLen = instancesAll[0].Width * instancesAll[0].Width + instancesAll[0].Height * instancesAll[0].Height + instancesAll.Count * instancesAll.Count;
                int image_pixels = instancesAll[0].Width * instancesAll[0].Height;
                int data_length = instancesAll[0].Width * instancesAll[0].Height * instancesAll.Count;
                this.dimx = instancesAll[0].Width; this.dimy = instancesAll[0].Height; this.dimz = instancesAll.Count;

                int i = 0;
                // The first image's sign and allocated bits pick the element type for the whole
                // stack; every image is copied as that type, using the first image's width and
                // height.
                if (true == instancesAll[0].IsSigned())
                {
                    // if it's signed
                    if (instancesAll[0].GetBitsAllocated() == 8)
                    {
                        // it's sbyte. copy it as char*
                        sbyte[] buffer = new sbyte[data_length];
                        foreach (NovelInstance instance in instancesAll)
                        {
                            sbyte[] buffer_single = instance.GetPixelData<sbyte>();
                            // Images are laid end to end, with image i starting at i *
                            // image_pixels. Example: three 256×256 images give image_pixels =
                            // 65536 and data_length = 196608, and the third image (i = 2) starts
                            // at element 131072.
                            Array.Copy(buffer_single, 0, buffer, i * image_pixels, image_pixels);
                            ++i;
                        }
                        VTKInterface.VTKInterface.ImageDataPara datapara = new VTKInterface.VTKInterface.ImageDataPara();
                        // For 8-bit data bytesInBuffer equals the element count.
                        datapara.bytesInBuffer = data_length;
                        datapara.channelNum = 1;
                        datapara.dimX = instancesAll[0].Width;
                        datapara.dimY = instancesAll[0].Height;
                        datapara.dimZ = instancesAll.Count;
                        datapara.originX = 0.0;
                        datapara.originY = 0.0;
                        datapara.originZ = 0.0;

                        datapara.spacingX = 1.0;
                        datapara.spacingY = 1.0;
                        datapara.spacingZ = 1.0;
                        m_pixelType = "SByte";
                        // The returned handle and the "SByte" label are what UpdateSlice_Click
                        // later uses to call getSlice_char_.
                        m_Idx4DataSrc = VTKInterface.VTKInterface.addImageData_char(buffer, ref datapara);
                    }
                    else if (instancesAll[0].GetBitsAllocated() == 16)
                    {
                        // it's short. copy it as short*
                        short[] buffer = new short[data_length];
                        foreach (NovelInstance instance in instancesAll)
                        {
                            short[] buffer_single = instance.GetPixelData<short>();
                            Array.Copy(buffer_single, 0, buffer, i * image_pixels, image_pixels);
                            ++i;
                        }
                        VTKInterface.VTKInterface.ImageDataPara datapara = new VTKInterface.VTKInterface.ImageDataPara();
                        // Two bytes per 16-bit element, so 196608 elements give 393216 bytes.
                        datapara.bytesInBuffer = 2 * data_length;
                        datapara.channelNum = 1;
                        datapara.dimX = instancesAll[0].Width;
                        datapara.dimY = instancesAll[0].Height;
                        datapara.dimZ = instancesAll.Count;
                        datapara.originX = 0.0;
                        datapara.originY = 0.0;
                        datapara.originZ = 0.0;

                        datapara.spacingX = 1.0;
                        datapara.spacingY = 1.0;
                        datapara.spacingZ = 1.0;
                        m_Idx4DataSrc = VTKInterface.VTKInterface.addImageData_short(buffer, ref datapara);
                        m_pixelType = "short";
                    }
                    else
                    {
                        // Any bit depth other than 8 or 16 throws here. dimx, dimy, dimz and
                        // m_safeBufferLen were already set above, while the handle and pixel-type
                        // label keep their earlier values.
                        throw new NotImplementedException("unsupported pixel type");
                    }
                }
                else
                {
                    // Unsigned data follows the same layout, choosing byte for 8 bits and ushort
                    // for 16.
                    if (instancesAll[0].GetBitsAllocated() == 8)
                    {
                        // if it's still 8-bits but not signed, it's uchar (Dicom doesn't include BitStored info )
                        // copy it as uchar*
                        byte[] buffer = new byte[data_length];
                        foreach (NovelInstance instance in instancesAll)
                        {
                            byte[] buffer_single = instance.GetPixelData<byte>();
                            Array.Copy(buffer_single, 0, buffer, i * image_pixels, image_pixels);
                            ++i;
                        }
                        VTKInterface.VTKInterface.ImageDataPara datapara = new VTKInterface.VTKInterface.ImageDataPara();
                        datapara.bytesInBuffer = data_length;
                        datapara.channelNum = 1;
                        datapara.dimX = instancesAll[0].Width;
                        datapara.dimY = instancesAll[0].Height;
                        datapara.dimZ = instancesAll.Count;
                        datapara.originX = 0.0;
                        datapara.originY = 0.0;
                        datapara.originZ = 0.0;

                        datapara.spacingX = 1.0;
                        datapara.spacingY = 1.0;
                        datapara.spacingZ = 1.0;
                        m_pixelType = "Byte";
                        m_Idx4DataSrc = VTKInterface.VTKInterface.addImageData_unsignedchar(buffer, ref datapara);
                    }
                    else if (instancesAll[0].GetBitsAllocated() == 16)
                    {
                        // if it's 16-bits but not signed, it's unsigned short. (Dicom doesn't include BitStored info)
                        // copy it as ushort*
                        ushort[] buffer = new ushort[data_length];
                        foreach (NovelInstance instance in instancesAll)
                        {
                            ushort[] buffer_single = instance.GetPixelData<ushort>();
                            Array.Copy(buffer_single, 0, buffer, i * image_pixels, image_pixels);
                            ++i;
                        }
                        VTKInterface.VTKInterface.ImageDataPara datapara = new VTKInterface.VTKInterface.ImageDataPara();
                        datapara.bytesInBuffer = 2 * data_length;
                        datapara.channelNum = 1;
                        datapara.dimX = instancesAll[0].Width;
                        datapara.dimY = instancesAll[0].Height;
                        datapara.dimZ = instancesAll.Count;
                        datapara.originX = 0.0;
                        datapara.originY = 0.0;
                        datapara.originZ = 0.0;

                        datapara.spacingX = 1.0;
                        datapara.spacingY = 1.0;
                        datapara.spacingZ = 1.0;
                        m_pixelType = "ushort";
                        m_Idx4DataSrc = VTKInterface.VTKInterface.addImageData_unsignedshort(buffer, ref datapara);
                    }
                    else
                    {
                        throw new NotImplementedException("unsupported pixel type");
                    }
                }
            }
        }
    }
}
