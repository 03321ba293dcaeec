/*
 * Shows a set of bitmaps one at a time inside a one-pixel border over a gray gradient, sliding
 * vertically from each image to the next. Reset stops both timers, clears the list and loads new
 * bitmaps scaled to fit; Start then begins cycling when at least two were loaded. Two timers
 * marshalled to the control drive the cycle. The slow one waits ShowInterval milliseconds before
 * starting a slide. The fast one moves the pictures one pixel every 30 ms until they have
 * travelled the inner height, then restarts the slow one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Renridor.CardioGX.UI.Controls
{
    public class   ScrollableImage : UserControl
    {
		#region Constants

		private const int movingInterval = 30;
		private const int yOffsetUnit = 1;

		#endregion

		#region Fields

		/// <summary>
		/// Pixels added to yOffset per move tick, and the side the incoming image enters from: 1
		/// brings it in from above, -1 from below.
		/// </summary>
		private int multiplier = 1;
		private int yOffset = 0;
		private int currentImageIndex = 0;
		private int newImageIndex = 0;
		private bool initialized = false;
		private bool started = false;
		private string[] advertisementImageFiles;
        
        private System.Timers.Timer timer = new System.Timers.Timer();
        private System.Timers.Timer movingTimer = new System.Timers.Timer();

        private List<Image> images;
        private System.Drawing.Drawing2D.ColorBlend blendBackGround = new System.Drawing.Drawing2D.ColorBlend();

		private int borderWidth = 1;
		private Color borderColor = Color.Black;

		/// <summary>
		/// Client area minus the border on each side. It is set only when images are loaded, so it
		/// fixes both the fitted image size and the slide distance until the next Reset.
		/// </summary>
		private Rectangle innerRectangle = Rectangle.Empty;
		/// <summary>
		/// One entry per bitmap passed in, true if that bitmap was scaled and added to images;
		/// getImageId reads it to skip failed ones.
		/// </summary>
		private List<bool> imagesLoaded = new List<bool>();

		private int showInterval = 3000; //miliseconds

		private Color colorTop = Color.FromArgb(245, 245, 245);
		private Color colorMiddleUpper = Color.FromArgb(232, 232, 232);
		private Color colorMiddleLower = Color.FromArgb(217, 217, 217);
		private Color colorBottom = Color.FromArgb(193, 193, 193);

		private const bool IsAdvertisementFileLookUpEnabled = true;
		#endregion

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public List<Image> Images
        {
            get
            {
                return images;
            }
            set
            {
                images = value;
            }
        }

		public int ShowInterval
		{
			set
			{
				if (this.timer != null)
				{
					if (value > 0)
					{
						this.timer.Interval = this.showInterval = value;
					}
				}
			}
			get
			{
				return this.showInterval;
			}
		}
		#endregion

		#region Ctors
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ScrollableImage() //constructor
		{
			InitializeComponent();

			// Double buffering with all painting in WM_PAINT lets the gradient, images and border
			// reach the screen as one frame on each 30 ms repaint.
			this.SetStyle(ControlStyles.UserPaint |
							ControlStyles.ResizeRedraw |
							ControlStyles.AllPaintingInWmPaint |
							ControlStyles.OptimizedDoubleBuffer, true);

			components = new System.ComponentModel.Container();
			components.Add(timer);
			components.Add(movingTimer);

			InitControls();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Does nothing unless Reset has loaded at least two images and cycling is not already
		/// running. Setting current to -1 and new to 0 lets SetNewIndexes advance them to 0 and 1,
		/// so the first slide starts at once instead of after ShowInterval.
		/// </summary>
		public void Start()
		{
			if (this.started == false && this.initialized == true
					&& this.images.Count > 1
				)
			{
				this.started = true;
				this.currentImageIndex = -1;
				this.newImageIndex = 0;
				this.timer.Enabled = true;
				this.ActivateTimer();
			}
		}

		public void Reset([SuppressMessage("Microsoft.Usage",
							"CA2202:Do not dispose objects multiple times",
							Justification = "Conflict between CA1044 and CA2202")] System.Drawing.Bitmap[] avertisements)
		{
			if (this.movingTimer.Enabled == true)
			{
				this.movingTimer.Stop();
			}

			if (this.timer.Enabled == true)
			{
				this.timer.Stop();
			}
			
			if (this.images.Count > 0)
			{			
				this.images.Clear();
			}

			this.initialized = false;
			this.started = false;

			this.yOffset = 0;
			this.multiplier = 1;
			this.currentImageIndex = 0;
			this.newImageIndex = 0;
			this.InitializeImages(avertisements);
		}

		/// <summary>
		/// Does nothing once initialized, and Reset clears that flag first. A bitmap that throws
		/// while being scaled is left out of images and marked false in imagesLoaded, so images can
		/// end up shorter than the array.
		/// </summary>
		private void InitializeImages([SuppressMessage("Microsoft.Usage",
							"CA2202:Do not dispose objects multiple times",
							Justification = "Conflict between CA1044 and CA2202")] Bitmap[] advertisements)
		{
			if (initialized == false)
			{
				innerRectangle.X = this.ClientRectangle.X + this.borderWidth;
				innerRectangle.Y = this.ClientRectangle.Y + this.borderWidth;
				innerRectangle.Width = this.ClientRectangle.Width - 2 * this.borderWidth;
				innerRectangle.Height = this.ClientRectangle.Height - 2 * this.borderWidth;

				int arrayLength = advertisements.Length;
				for (int i = 0; i < arrayLength; i++)
				{
					try
					{
						Bitmap advertisement = advertisements[i];
						images.Add(new Bitmap(advertisement, GetFittedSize(advertisement)));
						imagesLoaded.Add(true);
					}
					catch (Exception)
					{
						imagesLoaded.Add(false);
					}
				}

				if (images.Count > 0)
				{
					DisplayImage(0);
				}
				initialized = true;
			}
		}
		#endregion

		#region Private methods

		private void InitControls()
		{
			timer.Interval = showInterval;
			timer.SynchronizingObject = this;
			timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
            
			movingTimer.Interval = movingInterval;
			movingTimer.SynchronizingObject = this;
            movingTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.movingTimer_Elapsed);

            images = new List<Image>();
            
			//blend for background color gradient
			blendBackGround.Colors = new Color[]
										{
											this.colorTop,
											this.colorMiddleUpper,
											this.colorMiddleLower,
											this.colorBottom
										};
			blendBackGround.Positions = new float[] { 0, 0.49f, 0.51f, 1 };         
		}

		private void movingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Example: an inner height of 118 with multiplier 1 takes 118 ticks, about 3.5 s at 30
			// ms, before the slide ends and the ShowInterval wait begins again.
			if (Math.Abs(yOffset) >= this.innerRectangle.Height)
			{
				yOffset = 0;
				movingTimer.Stop();
                timer.Start();
            }
            else
			{
                yOffset += multiplier;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Picks the slide direction for an index: 0 with fewer than two images, -1 at or past the
		/// last index, 1 at index 0. Any other index keeps the current direction.
		/// </summary>
		private void SetMultiplier(int index)
		{
			if (images.Count < 2)
			{
				multiplier = 0;
				return;
			}

			if (index >= images.Count - 1)
			{
                multiplier = -1;
			}
            else
            {
                if (index == 0)
                {
                    multiplier = 1;
                }
            }
        }

		/// <summary>
		/// Clamps currentImageIndex into the list and sets newImageIndex one step in the chosen
		/// direction; with three images and current 2, the direction becomes -1 and new becomes 1.
		/// </summary>
		private void ActualizeImageStates()
		{
			this.movingTimer.Enabled = this.started == true && images.Count >= 2;

			if (currentImageIndex > images.Count - 1)
				currentImageIndex = images.Count - 1;
			if (currentImageIndex < 0)
				currentImageIndex = 0;
			
			SetMultiplier(currentImageIndex);
			newImageIndex = currentImageIndex + multiplier;
		}

		/// <summary>
		/// Always advances forward and wraps around: with three images the pairs go 0 to 1, 1 to 2,
		/// then 2 to 0.
		/// </summary>
		private void SetNewIndexes()
		{
			currentImageIndex = newImageIndex;
			newImageIndex = currentImageIndex + 1;

			if (newImageIndex >= images.Count)
			{
				newImageIndex = 0;
			}
		}

		/// <summary>
		/// Stops the wait timer before the move timer starts; movingTimer_Elapsed restarts it when
		/// the slide finishes.
		/// </summary>
		private void ActivateTimer()
		{
			SetNewIndexes();

			timer.Stop();
			movingTimer.Start();
		}

		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			ActivateTimer();
		}

		private void DisplayImage(int index)
		{
			if (index < 0 || index >= images.Count)
				return;

			this.Invalidate();
		}

		/// <summary>
		/// Returns the position just past the fileid-th true entry in imagesLoaded; for [true,
		/// false, true] and fileid 2 it returns 3, and fileid 0 returns 0.
		/// </summary>
		private int getImageId(int fileid)
		{
			int j = 0;
			for (int c = 0; c < fileid && j < imagesLoaded.Count; j++)
			{
				if (imagesLoaded[j] == true)
				{
					c++;
				}
			}
			return j;
		}

		private int findAdvertisementIdByPath(string path)
		{
			for (int i = 0; i < advertisementImageFiles.Length; i++)
			{
				if (advertisementImageFiles[i] == path)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Scales to the inner rectangle while keeping the aspect ratio, enlarging or shrinking.
		/// Example: an inner area of 358x118 and a 200x100 bitmap give ratios of 1.18 for height
		/// and 1.79 for width, so the height stays 118 and the width becomes 236.
		/// </summary>
		private Size GetFittedSize(Image bitmap)
		{
			int imageHeight = innerRectangle.Height;
			int imageWidth = innerRectangle.Width;
			double originalHeightRatio = (double)innerRectangle.Height / (double)bitmap.Height;
			double originalWidthRatio = (double)innerRectangle.Width / (double)bitmap.Width;
			if (originalWidthRatio > originalHeightRatio)
			{
				imageWidth = (int)(imageHeight * ((double)bitmap.Width / (double)bitmap.Height));
			}
			if (originalWidthRatio < originalHeightRatio)
			{
				imageHeight = (int)(imageWidth * ((double)bitmap.Height / (double)bitmap.Width));
			}

			return new Size(imageWidth, imageHeight);
		}

		#endregion

		#region Overriden methods (Events)

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle cr = ClientRectangle;

			// A zero-width or zero-height rectangle would make the LinearGradientBrush constructor
			// throw, so nothing is painted in that case.
			if (cr.Width > 0 && this.ClientRectangle.Height > 0)
			{
				using (LinearGradientBrush brBackground = new LinearGradientBrush(this.ClientRectangle,
				colorTop, colorBottom, LinearGradientMode.Vertical))
				{
					brBackground.InterpolationColors = blendBackGround;
					e.Graphics.FillRectangle(brBackground, this.ClientRectangle);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (images != null && images.Count > 0 &&
				currentImageIndex >= 0 && currentImageIndex < images.Count &&
				newImageIndex >= 0 && newImageIndex < images.Count)
			{
				Rectangle rectToDraw;
				// Images are centred in the client rectangle. During a slide, the incoming image
				// sits one inner height above (multiplier 1) or below (multiplier -1) the outgoing
				// one, and both shift by yOffset.
				if (movingTimer.Enabled == true)
				{
					rectToDraw = new Rectangle((int)((this.ClientRectangle.Width - images[currentImageIndex].Width) / 2.0),
												(int)((this.ClientRectangle.Height - images[currentImageIndex].Height) / 2.0) + yOffset,
												images[currentImageIndex].Width, images[currentImageIndex].Height);

					e.Graphics.DrawImage(images[currentImageIndex], rectToDraw);

					rectToDraw = new Rectangle((int)((this.ClientRectangle.Width - images[newImageIndex].Width) / 2.0),
												(int)((this.ClientRectangle.Height - images[newImageIndex].Height) / 2.0) + yOffset - multiplier * innerRectangle.Height,
												images[newImageIndex].Width, images[newImageIndex].Height);

					e.Graphics.DrawImage(images[newImageIndex], rectToDraw);
				}
				else
				{
					// Between slides only newImageIndex is drawn, which after a slide is the image
					// that just scrolled in.
					e.Graphics.DrawImage(images[newImageIndex], new Rectangle((int)((this.ClientRectangle.Width - images[newImageIndex].Width) / 2.0),
											(int)((this.ClientRectangle.Height - images[newImageIndex].Height) / 2.0),
											images[newImageIndex].Width, images[newImageIndex].Height));
				}

				using (Pen pen = new Pen(borderColor, borderWidth))
				{
					// Subtracting one from width and height keeps the right and bottom border
					// lines inside the client area; the border is drawn only when an image is
					// drawn.
					e.Graphics.DrawRectangle(pen, this.ClientRectangle.X,
												  this.ClientRectangle.Y,
												  this.ClientRectangle.Width - 1,
												  this.ClientRectangle.Height - 1);
				}
			}
			base.OnPaint(e);
		}
		#endregion

		#region Cleaning
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support. Do not modify the contents
		/// of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ScrollableImage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "ScrollableImage";
			this.Size = new System.Drawing.Size(360, 120);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
