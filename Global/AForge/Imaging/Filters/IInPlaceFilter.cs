namespace Global.AForge.Imaging.Filters
{
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Image filter interface that supports in-place filtering.
    /// </summary>
    /// 
    public interface IInPlaceFilter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Apply filter to an image.
        /// </summary>
        ///
        /// <param name="image">Image to process.</param>
        /// 
        /// <remarks>
        /// Unlike <see cref="IFilter.Apply(Bitmap)"/> method the image processed is changed by this method.
        /// </remarks>
        /// 
        /// <exception cref="UnsupportedImageFormatException">The pixel format of the source image is not supported by the filter.</exception>
        /// 
        void ApplyInPlace(Bitmap image);

        /// <summary>
        /// Apply filter to an image.
        /// </summary>
        ///
        /// <param name="imageData">Image data to process.</param>
        /// 
        /// <remarks>
        /// Unlike <see cref="IFilter.Apply(Bitmap)"/> method the image processed is changed by this method.
        /// </remarks>
        /// 
        /// <exception cref="UnsupportedImageFormatException">The pixel format of the source image is not supported by the filter.</exception>
        /// 
        void ApplyInPlace(BitmapData imageData);

        #endregion
    }
}
