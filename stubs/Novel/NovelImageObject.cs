// Stand-in for the Novel host: its DICOM objects, reading files through GDCM's C# binding.
using System;
using System.Collections.Generic;

namespace NovelImageObjectNS
{
    public class NovelInstance
    {
        private byte[] m_pixels = new byte[0];
        private int m_bitsAllocated = 0;
        private bool m_signed = false;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public NovelInstance(string id, object parent)
        {
        }

        public bool IsSigned()
        {
            return m_signed;
        }

        public int GetBitsAllocated()
        {
            return m_bitsAllocated;
        }

        public T[] GetPixelData<T>() where T : struct
        {
            T[] pixels = new T[Width * Height];
            Buffer.BlockCopy(m_pixels, 0, pixels, 0, Buffer.ByteLength(pixels));
            return pixels;
        }

        public void CreateImage<T>(ushort width, ushort height, int bitsAllocated, int bitsStored, int highBit, bool signed, T[] pixels) where T : struct
        {
            Width = width;
            Height = height;
            m_bitsAllocated = bitsAllocated;
            m_signed = signed;
            m_pixels = new byte[width * height * bitsAllocated / 8];
            Buffer.BlockCopy(pixels, 0, m_pixels, 0, m_pixels.Length);
        }
    }

    public class NovelStudyTree
    {
        private static NovelStudyTree m_instance = new NovelStudyTree();

        public static NovelStudyTree Instance()
        {
            return m_instance;
        }

        // instances comes back holding the file's instances, one for each frame; none when GDCM can't read it
        public void OpenDicomFile(string file, ref List<NovelInstance> instances)
        {
            instances = new List<NovelInstance>();
            gdcm.ImageReader reader = new gdcm.ImageReader();
            reader.SetFileName(file);
            if (!reader.Read())
            {
                return;
            }
            gdcm.Image image = reader.GetImage();
            gdcm.PixelFormat format = image.GetPixelFormat();
            ushort width = (ushort)image.GetDimension(0), height = (ushort)image.GetDimension(1);
            uint frames = image.GetNumberOfDimensions() > 2 ? image.GetDimension(2) : 1;
            byte[] buffer = new byte[image.GetBufferLength()];
            image.GetBuffer(buffer);
            int frameBytes = width * height * format.GetBitsAllocated() / 8;
            for (int f = 0; f < frames; f++)
            {
                byte[] frame = new byte[frameBytes];
                Array.Copy(buffer, f * frameBytes, frame, 0, frameBytes);
                NovelInstance instance = new NovelInstance(file + "#" + f, null);
                instance.CreateImage(width, height, format.GetBitsAllocated(), format.GetBitsStored(), format.GetHighBit(), format.GetPixelRepresentation() == 1, frame);
                instances.Add(instance);
            }
        }
    }
}
