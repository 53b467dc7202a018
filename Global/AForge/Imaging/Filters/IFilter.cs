namespace Global.AForge.Imaging.Filters
{
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Image filter interface.
    /// </summary>
    /// 
    public interface IFilter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Apply filter to an image.
        /// </summary>
        ///
        /// <param name="image">Image to apply filter to.</param>
        /// <returns>Returns result of the filter which is a new image
        /// allocated with <see cref="Bitmap"/> class</returns>
        ///
        /// <remarks>The original image should be kept unchanged.</remarks>
        ///
        /// <exception cref="UnsupportedImageFormatException">Source pixel format is not supported by the filter.</exception>
        /// 
        Bitmap Apply(Bitmap image);

        /// <summary>
        /// Apply filter to an image.
        /// </summary>
        ///
        /// <param name="imageData">Image data to apply filter to.</param>
        /// <returns>Returns result of the filter which is a new image
        /// allocated with <see cref="Bitmap"/> class.</returns>
        ///
        /// <remarks>The original image should be kept unchanged.</remarks>
        ///
        /// <exception cref="UnsupportedImageFormatException">Source pixel format is not supported by the filter.</exception>
        /// 
        Bitmap Apply(BitmapData imageData);

        #endregion
    }
}
