/*
 * Lets a button show a different image for its normal, mouse-over, pressed and disabled states,
 * held in four ImageSource dependency properties. Each image can be assigned directly or named by
 * a resource key. A per-state path property binds only its own state to a key, while ImagePath
 * fills the states still empty from one key, and MultiImage chooses whether those states take
 * suffixed keys. Keys are bound through SetResourceReference, so an image follows later changes to
 * the resource it names. Direct values and per-state paths win over ImagePath because ImagePath
 * fills only null states, apart from what the MultiImage switch allows.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.Controls
{
    public class ImageButton : Wpf.Ui.Controls.Button
    {
        #region Dependency Properties

        /// <summary>
        /// The image to use when the button is not pressed.
        /// </summary>
        public static readonly DependencyProperty ImageDefaultProperty = DependencyProperty.Register("ImageDefault", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        /// <summary>
        /// The image to use when the mouse is hovering over the button.
        /// </summary>
        public static readonly DependencyProperty ImageMouseOverProperty = DependencyProperty.Register("ImageMouseOver", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        /// <summary>
        /// The image to use when the button is pressed.
        /// </summary>
        public static readonly DependencyProperty ImagePressedProperty = DependencyProperty.Register("ImagePressed", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        /// <summary>
        /// The image to use when the button is disable.
        /// </summary>
        public static readonly DependencyProperty ImageDisabledProperty = DependencyProperty.Register("ImageDisabled", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));
        /// <summary>
        /// Each per-state path holds a resource key. Its change callback points only that state's
        /// image at the key, replacing any local value or reference the state held before.
        /// </summary>
        public static readonly DependencyProperty ImageDefaultPathProperty = DependencyProperty.Register("ImageDefaultPath", typeof(string), typeof(ImageButton), new PropertyMetadata(null, OnImageDefaultPath));
        public static readonly DependencyProperty ImageMouseOverPathProperty = DependencyProperty.Register("ImageMouseOverPath", typeof(string), typeof(ImageButton), new PropertyMetadata(null, OnImageMouseOver));
        public static readonly DependencyProperty ImagePressedPathProperty = DependencyProperty.Register("ImagePressedPath", typeof(string), typeof(ImageButton), new PropertyMetadata(null, OnImagePressedPath));
        public static readonly DependencyProperty ImageDisabledPathProperty = DependencyProperty.Register("ImageDisabledPath", typeof(string), typeof(ImageButton), new PropertyMetadata(null, OnImageDisabledPath));
        /// <summary>
        /// One key for all four states; SetImageSourceBoth decides how it is expanded.
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(ImageButton), new PropertyMetadata(null, OnImagePathChanged));
        /// <summary>
        /// Defaults to false. Its callback re-applies the current ImagePath, so it works whether it
        /// is set before or after ImagePath.
        /// </summary>
        public static readonly DependencyProperty MultiImageProperty = DependencyProperty.Register("MultiImage", typeof(bool), typeof(ImageButton), new PropertyMetadata(false, OnOverrideImagePathChanged));
        #endregion
        #region Public CLR Properties

        /// <summary>
        /// Gets or sets the image to use when the button is not pressed.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public ImageSource ImageDefault
        {
            get { return (ImageSource)GetValue(ImageDefaultProperty); }
            set { SetValue(ImageDefaultProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to use when the mouse is hovering over the button.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public ImageSource ImageMouseOver
        {
            get { return (ImageSource)GetValue(ImageMouseOverProperty); }
            set { SetValue(ImageMouseOverProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to use when the button is pressed.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public ImageSource ImagePressed
        {
            get { return (ImageSource)GetValue(ImagePressedProperty); }
            set { SetValue(ImagePressedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image to use when the button is disable.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public ImageSource ImageDisabled
        {
            get { return (ImageSource)GetValue(ImageDisabledProperty); }
            set { SetValue(ImageDisabledProperty, value); }
        }
        /// <summary>
        /// Set as a key string, for example "Home"; the image comes from the resource found under
        /// that key.
        /// </summary>
        public string ImageDefaultPath
        {
            get { return (string)GetValue(ImageDefaultPathProperty); }
            set { SetValue(ImageDefaultPathProperty, value); }
        }
        private static void OnImageDefaultPath(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton imageButton = (ImageButton)d;
            // The new value is read as text, and null means the path was cleared. In that case
            // nothing changes and the image bound earlier stays. The other three path callbacks
            // follow the same rule.
            var newValue = e.NewValue?.ToString();
            if (newValue != null)
            {
                imageButton.SetImageSourceDefault(newValue);
            }
        }
        public string ImageMouseOverPath
        {
            get { return (string)GetValue(ImageMouseOverPathProperty); }
            set { SetValue(ImageMouseOverPathProperty, value); }
        }
        private static void OnImageMouseOver(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton imageButton = (ImageButton)d;
            var newValue = e.NewValue?.ToString();
            if (newValue != null)
            {
                imageButton.SetImageSourceMouseOver(newValue);
            }
        }
        public string ImagePressedPath
        {
            get { return (string)GetValue(ImagePressedPathProperty); }
            set { SetValue(ImagePressedPathProperty, value); }
        }

        private static void OnImagePressedPath(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton imageButton = (ImageButton)d;
            var newValue = e.NewValue?.ToString();
            if (newValue != null)
            {
                imageButton.SetImageSourcePressed(newValue);
            }
        }
        public string ImageDisabledPath
        {
            get { return (string)GetValue(ImageDisabledPathProperty); }
            set { SetValue(ImageDisabledPathProperty, value); }
        }
        private static void OnImageDisabledPath(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageButton imageButton = (ImageButton)d;
            var newValue = e.NewValue?.ToString();
            if (newValue != null)
            {
                imageButton.SetImageSourceDisabled(newValue);
            }
        }
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }
        private static void OnImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-string value is ignored, so clearing ImagePath leaves the images it
            // bound. Without MultiImage, a second key fills only states that are still null, so
            // states already showing the first key's images keep them.
            if (e.NewValue is not string newValue) return;
            ((ImageButton)d).SetImageSourceBoth(newValue);
        }
        public bool MultiImage
        {
            get { return (bool)GetValue(MultiImageProperty); }
            set { SetValue(MultiImageProperty, value); }
        }
        private static void OnOverrideImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when ImagePath holds a non-blank key. Setting MultiImage back to false
            // does not restore the base key, because the single-image branch fills only null
            // states and the suffixed references stay.
            if (d is ImageButton imageButton && !string.IsNullOrWhiteSpace(imageButton.ImagePath) && !string.IsNullOrWhiteSpace(imageButton.ImagePath))
            {
                ((ImageButton)d).SetImageSourceBoth(imageButton.ImagePath);
            }
        }
        #endregion
        #region private Function
        /// <summary>
        /// Fills only the images that are still null, so images set directly or through a per-state
        /// path take priority; with MultiImage set, a state image that still shows the base key's
        /// image takes its suffixed key as well. Example: with MultiImage set, "Home" gives the keys
        /// "Home", "Home_MouseOver", "Home_Pressed" and "Home_Disabled". Without MultiImage, all
        /// four states use "Home".
        /// </summary>
        private void SetImageSourceBoth(string imagePath)
        {
            try
            {
                // If ImagePath was first applied with MultiImage false, the state images hold the
                // base key's image, and they take the suffixed keys when MultiImage is set.
                if (MultiImage)
                {
                    // TryFindResource returns null when no resource has this key. Then baseImage
                    // is null and the comparisons below reduce to null checks.
                    var baseImage = TryFindResource(imagePath);
                    if (ImageDefault == null)
                    {
                        // The default state never takes a suffix, so it keeps the base key even
                        // when MultiImage is set.
                        SetResourceReference(ImageDefaultProperty, imagePath);
                    }
                    // ImageSource values are compared as object references. A state counts as
                    // still showing the base image only when it holds the exact instance the base
                    // key resolves to, so a state that its own path bound to a different resource
                    // keeps that binding.
                    if (ImageMouseOver == null || ImageMouseOver == baseImage)
                    {
                        SetResourceReference(ImageMouseOverProperty, imagePath + "_MouseOver");
                    }
                    if (ImagePressed == null || ImagePressed == baseImage)
                    {
                        SetResourceReference(ImagePressedProperty, imagePath + "_Pressed");
                    }
                    if (ImageDisabled == null || ImageDisabled == baseImage)
                    {
                        SetResourceReference(ImageDisabledProperty, imagePath + "_Disabled");
                    }
                }
                else
                {
                    // In the single-image branch, every state that is still null is bound to the
                    // same key, so the button looks alike in all states unless an image was
                    // supplied some other way.
                    if (ImageDefault == null)
                    {
                        SetResourceReference(ImageDefaultProperty, imagePath);
                    }
                    if (ImageMouseOver == null)
                    {
                        SetResourceReference(ImageMouseOverProperty, imagePath);
                    }
                    if (ImagePressed == null)
                    {
                        SetResourceReference(ImagePressedProperty, imagePath);
                    }
                    if (ImageDisabled == null)
                    {
                        SetResourceReference(ImageDisabledProperty, imagePath);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Each per-state setter binds one property to a key with SetResourceReference, which
        /// replaces any local value. So a path set after ImageMouseOver was assigned directly takes
        /// over that state.
        /// </summary>
        private void SetImageSourceMouseOver(string imagePath)
        {
            try
            {
                SetResourceReference(ImageMouseOverProperty, imagePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void SetImageSourceDefault(string imagePath)
        {
            try
            {
                SetResourceReference(ImageDefaultProperty, imagePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void SetImageSourcePressed(string imagePath)
        {
            try
            {
                SetResourceReference(ImagePressedProperty, imagePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void SetImageSourceDisabled(string imagePath)
        {
            try
            {
                SetResourceReference(ImageDisabledProperty, imagePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
