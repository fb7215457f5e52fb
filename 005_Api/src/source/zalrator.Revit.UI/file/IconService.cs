/*
 * Supplies one built-in icon, stored as base64 text in this class, either as a System.Drawing
 * image or as a WPF BitmapSource. GetBitmapSource builds on GetImage, so both use the same data,
 * and each call decodes it anew without caching.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace zalrator.Revit.Api.Services
{
    /// <summary>
    /// IconService
    /// </summary>
    public class IconService
    {
        /// <summary>
        /// Base64 image data decoded by GetImage on every call; any edit must stay valid base64 in
        /// an image format System.Drawing can read.
        /// </summary>
        private const string icon_png_base64 = "iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAABhGlDQ1BJQ0MgcHJvZmlsZQAAKJF9kT1Iw1AUhU9TtaIVh3YQcchQnSyIijhKFYtgobQVWnUweekfNGlIUlwcBdeCgz+LVQcXZ10dXAVB8AfEydFJ0UVKvC8ptIjxwuN9nHfP4b37AKFRYarZNQGommWk4jExm1sVA6/wIQghAP0SM/VEejEDz/q6p26quyjP8u77swaUvMkAn0g8x3TDIt4gntm0dM77xGFWkhTic+Jxgy5I/Mh12eU3zkWHBZ4ZNjKpeeIwsVjsYLmDWclQiaeJI4qqUb6QdVnhvMVZrdRY6578hcG8tpLmOq0RxLGEBJIQIaOGMiqwEKVdI8VEis5jHv5hx58kl0yuMhg5FlCFCsnxg//B79mahalJNykYA7pfbPtjFAjsAs26bX8f23bzBPA/A1da219tALOfpNfbWuQIGNwGLq7bmrwHXO4AQ0+6ZEiO5KclFArA+xl9Uw4I3QJ9a+7cWuc4fQAyNKvlG+DgEBgrUva6x7t7O+f2b09rfj/mqnJvFm11qAAAAAZiS0dEAP8A/wD/oL2nkwAAAAlwSFlzAAAOxAAADsQBlSsOGwAAAAd0SU1FB+QBBhMGAWY3D2EAAAPgSURBVFjDvZdvaFtVGMZ/9yZt2pmmgRVrWagh2WaxVWfn1ts0QRyjE7rJBuaLuqWWuin+YQOD1n4YqOA/1E7GEJRN/TDUhoJVxlgLs8w2+2Dabjgc1ja1W4uYpiysXdZ06fXLvSXGm/betOyBC/ee8573ec77nvfccwSM4R7AC2wB7gfWK+1xYBwYBvqBOdYYPiAE3AbkFZ7bQCfQsBbEVcD3OkhzPT3Aw/mSvwCkApIkN0uSLApCviIWgFeMEJuB46qDNxobZfnECTnS1iZ73W55FdE4BpiyyUwaAj4DXlY/vG43O6uqqCgtpcXj4bHKSgbGxkgkk0YjWgeUAmeXE9ACvJvZoApQsbm8nINeL7aiIi5Go6TSaSMiJOBvIKIloBr4KVtUtgCAApMJr9vNAUkiPjvL5akpIyIalYqaBhAzOt4HCox4ctjtfB0IEA4GqXM69Q4rBN5TP8SMOt+db7nUOZ0MBIN8EwhQbrPpGbJX3SfUcH8CPKhlqZUCLQiCwCMOBy/6fFjMZsLRKOnFxeWGWIGQqLzknP0/N28aiobVYuFoUxOX2ttpqqlZzvQpYJ0JeAJozmU1fP06Z69c4aENG3DY7bqFlFmtPLNtG76NGxm8dk1rImagzwQ8DexcztnkjRucHBhgbHoaj8uF1WLRLcRVVsZBrxeH3c7FaJRbqVRm92UTcADYupIjGbg0OcnnFy6wkE5T73JhFkVdIkRBYGtlJa0eD/N37vDrxASyLAOMmYBngRq9M0ql0/w8MsJ3kQj32WxUV1TojkZxYSFPVlfjr63lz1iM0VhsRGQVKC4oYLUwAwkjA+zFxby5axeHd+zAYjYbIpuZm+PtM2c43tenlmjCDET15vG57dv5cN8+vZvNEhbSaU6Fw7R3dzM9O5vZNWoGhlZy8PimTXT4/WxxOAyHuPfqVY6EQvym/b8YFpRzXhzQrK3n6+s5uX9/Xvn9uLeX17u6cnUngfWicoD8MZfVvSUleS+w2H/DnY1uIKlWQQd3F+oJaelv2A/8cBcFdAHh7PNAG5Ay4mU8Hmc8HjdKPg+8lbkPqPgdOAScWsnDrVSKj3p6+ODcOdKyzEs+H+/s2UNJUZEeAa8Cf2gJAPgKqFWM/p84WSY0NESwq4u/ZmaW2o+dP0/n4CBHm5pobWhAFIRc5J8CX2TvhNk4oiyS1zIbIxMTHO7s5JfRUU3PU4kEh06f5sv+fjr8fjwuV7ZJBxA0kqtWYD6fi4koCHKzJMkBSZKVnLfku1ofUK5mi6u4mtWsRdk0KEKSOkiTwLdAvR7HgkEh6wAP8Cjg1LieDwIDighd+BdcLXg/sLevowAAAABJRU5ErkJggg==";

        /// <summary>
        /// GetImage
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Image GetImage()
        {
            // The MemoryStream is not wrapped in using, because an image created from a stream
            // needs that stream open for its whole lifetime.
            return System.Drawing.Image.FromStream(new MemoryStream(System.Convert.FromBase64String(icon_png_base64)));
        }

        /// <summary>
        /// GetBitmapSource
        /// </summary>
        /// <returns></returns>
        public BitmapSource GetBitmapSource()
        {
            // Copies the decoded image into a Bitmap so a GDI bitmap handle can be taken from it.
            Bitmap bitmap = new Bitmap(GetImage());
            // CreateBitmapSourceFromHBitmap copies the pixels into a WPF BitmapSource. A zero
            // palette handle, Int32Rect.Empty for the whole bitmap and default size options keep
            // the image as decoded.
            return Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), System.IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
