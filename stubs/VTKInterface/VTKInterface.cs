// Stand-in for VTKInterface, the maker's wrapper of a native VTK library, which can't be had here:
// it keeps the volumes in memory and reslices them itself (nearest voxel, 0 outside the volume).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VTKInterface
{
    public class VTKInterface
    {
        public struct ImageDataPara
        {
            public int bytesInBuffer;
            public int channelNum;
            public int dimX, dimY, dimZ;
            public double originX, originY, originZ;
            public double spacingX, spacingY, spacingZ;
        }

        private class Volume
        {
            public Array Data;
            public ImageDataPara Para;
        }

        private static Dictionary<Int64, Volume> m_volumes = new Dictionary<Int64, Volume>();

        public static Int64 addImageData_char(sbyte[] buffer, ref ImageDataPara para) { return AddImageData(buffer, ref para); }
        public static Int64 addImageData_short(short[] buffer, ref ImageDataPara para) { return AddImageData(buffer, ref para); }
        public static Int64 addImageData_unsignedchar(byte[] buffer, ref ImageDataPara para) { return AddImageData(buffer, ref para); }
        public static Int64 addImageData_unsignedshort(ushort[] buffer, ref ImageDataPara para) { return AddImageData(buffer, ref para); }

        public static int getSlice_char_(sbyte[] buffer, ref ImageDataPara para, Int64 index, double[] axis, double angle, double[] targetPos) { return GetSlice(buffer, ref para, index, axis, angle, targetPos); }
        public static int getSlice_short_(short[] buffer, ref ImageDataPara para, Int64 index, double[] axis, double angle, double[] targetPos) { return GetSlice(buffer, ref para, index, axis, angle, targetPos); }
        public static int getSlice_unsignedchar_(byte[] buffer, ref ImageDataPara para, Int64 index, double[] axis, double angle, double[] targetPos) { return GetSlice(buffer, ref para, index, axis, angle, targetPos); }
        public static int getSlice_unsignedshort_(ushort[] buffer, ref ImageDataPara para, Int64 index, double[] axis, double angle, double[] targetPos) { return GetSlice(buffer, ref para, index, axis, angle, targetPos); }

        private static Int64 AddImageData<T>(T[] buffer, ref ImageDataPara para)
        {
            T[] data = new T[para.dimX * para.dimY * para.dimZ];
            Array.Copy(buffer, data, data.Length);
            Int64 index = m_volumes.Count + 1;
            m_volumes[index] = new Volume { Data = data, Para = para };
            return index;
        }

        private static int GetSlice<T>(T[] buffer, ref ImageDataPara para, Int64 index, double[] axis, double angle, double[] targetPos)
        {
            Volume volume;
            m_volumes.TryGetValue(index, out volume);
            T[] data = volume?.Data as T[];
            if (data == null)
            {
                return 0;
            }
            ImageDataPara v = volume.Para;
            double[] origin = { v.originX, v.originY, v.originZ };
            double[] spacing = { v.spacingX, v.spacingY, v.spacingZ };
            int[] dim = { v.dimX, v.dimY, v.dimZ };

            // the slice's axes: the x and y axes turned by angle about axis (Rodrigues' rotation)
            double len = Math.Sqrt(axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2]);
            double[] k = { axis[0] / len, axis[1] / len, axis[2] / len };
            double[] u = Rotate(new double[] { 1, 0, 0 }, k, angle * Math.PI / 180.0);
            double[] w = Rotate(new double[] { 0, 1, 0 }, k, angle * Math.PI / 180.0);

            // the volume's footprint in the slice plane, from its eight corners
            double uMin = double.MaxValue, uMax = double.MinValue, wMin = double.MaxValue, wMax = double.MinValue;
            for (int c = 0; c < 8; c++)
            {
                double du = 0, dw = 0;
                for (int a = 0; a < 3; a++)
                {
                    double d = origin[a] + ((c >> a) & 1) * (dim[a] - 1) * spacing[a] - targetPos[a];
                    du += d * u[a];
                    dw += d * w[a];
                }
                uMin = Math.Min(uMin, du); uMax = Math.Max(uMax, du);
                wMin = Math.Min(wMin, dw); wMax = Math.Max(wMax, dw);
            }
            int nx = (int)Math.Floor((uMax - uMin) / v.spacingX + 1e-6) + 1;
            int ny = (int)Math.Floor((wMax - wMin) / v.spacingY + 1e-6) + 1;
            int bytes = nx * ny * Marshal.SizeOf(typeof(T));
            if (bytes > para.bytesInBuffer)
            {
                return 0;
            }

            for (int j = 0; j < ny; j++)
            {
                for (int i = 0; i < nx; i++)
                {
                    int voxel = 0;
                    for (int a = 2; a >= 0 && voxel >= 0; a--)
                    {
                        double p = targetPos[a] + (uMin + i * v.spacingX) * u[a] + (wMin + j * v.spacingY) * w[a];
                        int n = (int)Math.Floor((p - origin[a]) / spacing[a] + 0.5);
                        voxel = (n < 0 || n >= dim[a]) ? -1 : voxel * dim[a] + n;
                    }
                    buffer[j * nx + i] = voxel < 0 ? default(T) : data[voxel];
                }
            }
            para.dimX = nx;
            para.dimY = ny;
            para.dimZ = 1;
            para.bytesInBuffer = bytes;
            return bytes;
        }

        private static double[] Rotate(double[] p, double[] k, double theta)
        {
            double cos = Math.Cos(theta), sin = Math.Sin(theta);
            double dot = k[0] * p[0] + k[1] * p[1] + k[2] * p[2];
            double[] cross = { k[1] * p[2] - k[2] * p[1], k[2] * p[0] - k[0] * p[2], k[0] * p[1] - k[1] * p[0] };
            double[] result = new double[3];
            for (int a = 0; a < 3; a++)
            {
                result[a] = p[a] * cos + cross[a] * sin + k[a] * dot * (1 - cos);
            }
            return result;
        }
    }
}
