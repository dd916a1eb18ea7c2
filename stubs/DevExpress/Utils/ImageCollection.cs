// Stand-in for DevExpress.Utils.ImageCollection and ImageCollectionStreamer (DevExpress WinForms, not
// served by any package registry). A list of images with keys, filled from a resource stream or by
// InsertImage, like a Windows Forms ImageList that keeps the images at their own size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>The images of an ImageCollection as stored in a form's .resx (ImageStream), with their keys.</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        private readonly List<Image> images;
        private readonly List<string> keys;

        public ImageCollectionStreamer(ImageCollection collection)
        {
            images = new List<Image>(collection.Images.ImageList);
            keys = new List<string>(collection.Images.KeyList);
        }

        internal IList<Image> Images => images;

        internal IList<string> Keys => keys;
    }

    public class ImageCollectionImages
    {
        private readonly List<Image> images = new List<Image>();
        private readonly List<string> keys = new List<string>();

        public Image this[int index] => images[index];

        public Image this[string key]
        {
            get
            {
                int index = keys.IndexOf(key);
                return index < 0 ? null : images[index];
            }
        }

        public int Count => images.Count;

        public void SetKeyName(int index, string name)
        {
            if (index >= 0 && index < keys.Count)
                keys[index] = name;
        }

        internal void Insert(int index, Image image, string key)
        {
            index = Math.Max(0, Math.Min(index, images.Count));
            images.Insert(index, image);
            keys.Insert(index, key);
        }

        internal void Clear()
        {
            images.Clear();
            keys.Clear();
        }

        internal List<Image> ImageList => images;

        internal List<string> KeyList => keys;
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection()
        {
        }

        public ImageCollection(IContainer container)
        {
            container?.Add(this);
        }

        public Size ImageSize { get; set; } = new Size(16, 16);

        public ImageCollectionImages Images { get; } = new ImageCollectionImages();

        public ImageCollectionStreamer ImageStream
        {
            get => new ImageCollectionStreamer(this);
            set
            {
                Images.Clear();
                if (value == null)
                    return;
                for (int i = 0; i < value.Images.Count; i++)
                    Images.Insert(i, value.Images[i], i < value.Keys.Count ? value.Keys[i] : string.Empty);
            }
        }

        /// <summary>Inserts an image from a resource class (resourceType names it) at the index.</summary>
        public void InsertImage(Image image, string name, Type resourceType, int index)
        {
            Images.Insert(index, image, name);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
