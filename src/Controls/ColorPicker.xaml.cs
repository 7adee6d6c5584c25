/*
 * Lets the user pick a colour in several ways: a thumb on the ring of a colour wheel image, a
 * square shade of that hue running from black to white, red/green/blue sliders, typed channel
 * values, or preset buttons. Placing the wheel thumb redraws the shade, and the final colour is
 * the shade pixel under a second thumb. Every path ends in the Color setter, which redraws the
 * controls through SetControlsToColor and raises ColorChanged only when the value actually
 * differs. Wheel and shade drags update only visuals until the drag completes, and a slider drag
 * commits only when the mouse is released. A transparent white sentinel selects the rainbow mode.
 */
namespace MOD.Controls
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// Interaction logic for ColorPicker.xaml
	/// </summary>
	public partial class ColorPicker : UserControl
	{ 
		/// <summary>
		/// Sentinel colour: alpha 0 makes it differ from opaque white, so Color equality tells the
		/// rainbow mode apart from a real white pick.
		/// </summary>
		public readonly Color RAINBOW = Color.FromArgb(0, 255, 255, 255);
		/// <summary>
		/// Side of the square shade bitmap in pixels; it stays 0 until the first layout, so
		/// CreateShadePallette does nothing before then.
		/// </summary>
		int shadeWidth;
		Color color;
		double wheelRadius;
		Color startColor = Color.FromRgb(0, 255, 252);
		/// <summary>
		/// True between a slider's mouse down and mouse up, so text changes caused by the drag only
		/// refresh the controls and don't commit Color.
		/// </summary>
		bool sliderChanging = false;

		bool rainbowEnabled = true;

		public ColorPicker()
		{
			this.InitializeComponent();
			Color = startColor;


			// The last argument is true so these handlers still run after the slider marks its
			// mouse button events handled.
			sldRed.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(sldRed_MouseDown), true);
			sldRed.AddHandler(Slider.MouseLeftButtonUpEvent, new MouseButtonEventHandler(sldRed_MouseUp), true);
			sldGreen.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(sldGreen_MouseDown), true);
			sldGreen.AddHandler(Slider.MouseLeftButtonUpEvent, new MouseButtonEventHandler(sldGreen_MouseUp), true);
			sldBlue.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(sldBlue_MouseDown), true);
			sldBlue.AddHandler(Slider.MouseLeftButtonUpEvent, new MouseButtonEventHandler(sldBlue_MouseUp), true);

		}

		[Browsable(true)]
		public event ColorChangedEventHandler ColorChanged;

		void OnColorChanged()
		{
			if (ColorChanged != null)
			{
				// Each handler runs in turn on the calling thread, so every handler sees the
				// colours in the order they were set.
				foreach (ColorChangedEventHandler h in ColorChanged.GetInvocationList())
					h(color);
			}
		}

		/// <summary>
		/// gets or sets the color of the currently selected ColorPicker
		/// color can be set to the property RAINBOW to enable the Rainbow function
		/// </summary>
		public Color Color
		{
			get { return color; }
			set
			{
				// Runs even when the value is unchanged, so the controls are redrawn to match on
				// every assignment.
				SetControlsToColor(value);

				if (color != value)
				{
					color = value;
					OnColorChanged();
				}
			}
		}

		/// <summary>
		/// changes the control elements to represents the provided color
		/// </summary>
		/// <param name="color"> the color to represent with the control </param>
		void SetControlsToColor(Color color)
		{
			CreateShadePallette(color);

			//disable eventhnadlers
			txtRed.TextChanged -= txtRed_TextChanged;
			txtGreen.TextChanged -= txtGreen_TextChanged;
			txtBlue.TextChanged -= txtBlue_TextChanged;

			// In rainbow mode the shade and swatch are hidden and the channels show as empty text
			// with sliders at 0.
			if (color == RAINBOW)
			{
				shade.Visibility = selectionColor.Visibility = Visibility.Hidden;
				sldRed.Value = 0;
				sldGreen.Value = 0;
				sldBlue.Value = 0;
				txtRed.Text = "";
				txtGreen.Text = "";
				txtBlue.Text = "";
			}
			else
			{
				shade.Visibility = selectionColor.Visibility = Visibility.Visible;
				selectionColor.Fill = new SolidColorBrush(color);
				txtRed.Text = color.R.ToString();
				txtGreen.Text = color.G.ToString();
				txtBlue.Text = color.B.ToString();
				sldRed.Value = color.R;
				sldGreen.Value = color.G;
				sldBlue.Value = color.B;
			}
			//activate eventhandlers
			txtRed.TextChanged += txtRed_TextChanged;
			txtGreen.TextChanged += txtGreen_TextChanged;
			txtBlue.TextChanged += txtBlue_TextChanged;
		}

		public bool RainbowEnabled
		{
			get { return rainbowEnabled; }
			set
			{
				if (value == rainbowEnabled)
					return;
				rainbowEnabled = value;

				if (value)
				{
					rainbow.Content = this.Resources["ColorWheelSelectorEnabled"];
					rainbow.Click += rainbow_Click;
				}
				else
				{
					rainbow.Content = this.Resources["ColorWheelSelectorDisabled"];
					rainbow.Click -= rainbow_Click;

					// A disabled rainbow button can't leave the sentinel selected, so it is
					// replaced by opaque red.
					if (Color == RAINBOW)
						Color = Color.FromRgb(255, 0, 0);
				}
			}
		}

		private void thumbHue_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// New centre of the thumb after this drag step, in canvas coordinates.
			double xPos = Canvas.GetLeft(thumbHue) + thumbHue.RenderSize.Width / 2 + e.HorizontalChange;
			double yPos = Canvas.GetTop(thumbHue) + thumbHue.RenderSize.Height / 2 + e.VerticalChange;
			double xCenter = wheelLayout.ActualWidth / 2;
			double yCenter = wheelLayout.ActualHeight / 2;

			// Set thumb to clicked position
			double dx = xPos - xCenter;
			double dy = yPos - yCenter;
			double distance = Math.Sqrt(dx * dx + dy * dy);

			// Snaps the point onto the ring when it is off the band of width 1 inside wheelRadius:
			// with radius 100 and a point 50 away, multi is 2 and dx, dy are doubled onto the
			// ring.
			if (distance > wheelRadius || distance < wheelRadius - 1)
			{
				double multi = wheelRadius / distance;
				dx *= multi;
				dy *= multi;
			}

			// Positions the thumb's top-left 5 units up and left of the ring point.
			double newX = xCenter + dx - 5;
			double newY = yCenter + dy - 5;

			Canvas.SetLeft(thumbHue, newX);
			Canvas.SetTop(thumbHue, newY);

			// Get RGB of color wheel bitmap that mathes the thumb's centre on the ring
			int x = (int)((xCenter + dx) * colorWheel.Source.Width / wheelLayout.ActualWidth);
			int y = (int)((yCenter + dy) * colorWheel.Source.Height / wheelLayout.ActualHeight);
			CroppedBitmap selectedPixel = new CroppedBitmap(colorWheel.Source as BitmapSource, new Int32Rect(x, y, 1, 1));
			byte[] pixels = new byte[4];
			selectedPixel.CopyPixels(pixels, 4, 0);

			// Bytes are read as blue, green, red, alpha.
			Color selected = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
			// Only the shade is redrawn while dragging; Color is committed when the drag
			// completes.
			CreateShadePallette(selected);
		}

		private void thumbHue_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			SetColor();
		}

		private void thumbShade_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			SetColor();
		}

		private void thumbShade_DragDelta(object sender, DragDeltaEventArgs e)
		{
			double x = Canvas.GetLeft(thumbShade) + thumbShade.RenderSize.Width / 2 + e.HorizontalChange;
			double y = Canvas.GetTop(thumbShade) + thumbShade.RenderSize.Height / 2 + e.VerticalChange;

			double shadeY = Canvas.GetTop(shade);
			double shadeX = Canvas.GetLeft(shade);

			// Each axis moves only while the new centre stays inside the shade, so the thumb can
			// still slide along an edge.
			if (x < (shade.Width + shadeX) && x >= shadeX)
				Canvas.SetLeft(thumbShade, x - thumbShade.RenderSize.Width / 2);

			if (y < (shade.Height + shadeY) && y >= shadeY)
				Canvas.SetTop(thumbShade, y - thumbShade.RenderSize.Height / 2);
		}

		private void CreateShadePallette(Color selectedColor)
		{
			// Before the first SizeChanged there is no size to draw at.
			if (shadeWidth < 1) return;

			// Setup brush for shade
			Brush shadeBrush = new LinearGradientBrush
			{
				StartPoint = new Point(0, 0),
				EndPoint = new Point(1, 1),
				GradientStops = 
			{
				new GradientStop(Colors.Black, 0.05),
				new GradientStop(selectedColor, 0.5),
				new GradientStop(Colors.White, 0.95)
			}
			};

			// Draw shade
			DrawingVisual visual = new DrawingVisual();
			DrawingContext c = visual.RenderOpen();
			c.DrawRectangle(shadeBrush, null, new Rect(0, 0, shadeWidth, shadeWidth));
			c.Close();

			// Create bitmap that matches shade
			RenderTargetBitmap shadeBitmap = new RenderTargetBitmap(shadeWidth, shadeWidth, 96, 96, PixelFormats.Pbgra32);
			shadeBitmap.Render(visual);

			shade.Source = shadeBitmap;
		}

		private void SetColor()
		{
			double shadeY = Canvas.GetTop(shade);
			double shadeX = Canvas.GetLeft(shade);

			// The shade thumb's centre relative to the shade's top-left corner gives the pixel to
			// sample.
			int selectX = (int)(Canvas.GetLeft(thumbShade) + thumbShade.RenderSize.Width / 2 - shadeX);
			int selectY = (int)(Canvas.GetTop(thumbShade) + thumbShade.RenderSize.Height / 2 - shadeY);

			CroppedBitmap selectedPixel = new CroppedBitmap(shade.Source as BitmapSource, new Int32Rect(selectX, selectY, 1, 1));

			byte[] pixels = new byte[4];
			selectedPixel.CopyPixels(pixels, 4, 0);

			// Assigning through the property updates the controls and raises ColorChanged.
			Color = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
		}

		private void wheelLayout_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Ring radius and shade size follow the layout: a wheel 300 wide gives radius 122.4; a
			// 300 by 250 layout gives a shade 97 pixels wide.
			wheelRadius = colorWheel.ActualWidth * .408;
			shadeWidth = (int)(Math.Min(wheelLayout.ActualWidth, wheelLayout.ActualHeight) * .39);
			CreateShadePallette(Color);
		}

		private void shade_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Point current = e.GetPosition(canvas);

			// Centres the shade thumb on the click point before sampling.
			Canvas.SetLeft(thumbShade, current.X - thumbShade.ActualWidth / 2);
			Canvas.SetTop(thumbShade, current.Y - thumbShade.ActualHeight / 2);

			SetColor();
			thumbShade.Visibility = Visibility.Visible;
		}

		/// <summary>
		///     click event method for the colorWheel, computes the location and colour of the click postion
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void colorWheel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Point current = e.GetPosition(canvas);
			double height = wheelLayout.ActualHeight;
			double width = wheelLayout.ActualWidth;
			double xRes;
			double yRes;
			// Works in one quadrant with absolute offsets, then restores the signs below: centre
			// (100,100), click (130,60), radius 80 gives an angle of about 53 degrees, offsets 48
			// and 64, and the point (148,36).
			double xDif = Math.Abs(width / 2 - current.X);
			double arcTan = Math.Atan(Math.Abs(height / 2 - current.Y) / xDif);
			xRes = wheelRadius * Math.Cos(arcTan);
			yRes = wheelRadius * Math.Sin(arcTan);

			if (current.Y < height / 2)
				yRes = height / 2 - yRes;
			else
				yRes = height / 2 + yRes;

			if (current.X < width / 2)
				xRes = width / 2 - xRes;
			else
				xRes = width / 2 + xRes;

			try
			{
				// Move selection to clicked position
				Canvas.SetLeft(thumbHue, xRes - thumbHue.ActualWidth / 2);
				Canvas.SetTop(thumbHue, yRes - thumbHue.ActualHeight / 2);

				// Get RGB of color wheel bitmap that mathes current location
				int x = (int)(xRes * colorWheel.Source.Width / wheelLayout.ActualWidth);
				int y = (int)(yRes * colorWheel.Source.Height / wheelLayout.ActualHeight);
				CroppedBitmap selectedPixel = new CroppedBitmap(colorWheel.Source as BitmapSource, new Int32Rect(x, y, 1, 1));
				byte[] pixels = new byte[4];
				selectedPixel.CopyPixels(pixels, 4, 0);

				Color selected = Color.FromRgb(pixels[2], pixels[1], pixels[0]);
				CreateShadePallette(selected);

				// Commits the shade pixel under the current shade thumb, now taken from the new
				// hue.
				SetColor();
			}
			catch { }

			thumbShade.Visibility = thumbHue.Visibility = Visibility.Visible;
		}

		private void red_Click(object sender, RoutedEventArgs e)
		{
			Preset(Color.FromRgb(255, 0, 0));
		}

		private void green_Click(object sender, RoutedEventArgs e)
		{
			Preset(Color.FromRgb(0, 255, 0));
		}

		private void blue_Click(object sender, RoutedEventArgs e)
		{
			Preset(Color.FromRgb(0, 0, 255));
		}

		private void white_Click(object sender, RoutedEventArgs e)
		{
			Preset(Color.FromRgb(255, 255, 255));
		}

		private void rainbow_Click(object sender, RoutedEventArgs e)
		{

			Preset(RAINBOW);
		}

		private void Preset(Color c)
		{
			Color = c;

			// A preset or typed colour has no position on the wheel or shade, so both thumbs are
			// hidden.
			thumbHue.Visibility = thumbShade.Visibility = Visibility.Hidden;
		}

		private void txtRed_TextChanged(object sender, TextChangedEventArgs e)
		{
			byte b;
			// Empty, non-numeric or out-of-range text such as "256" is ignored.
			if (byte.TryParse(txtRed.Text, out b))
			{
				Color c = Color;
				c.R = b;
				// Forcing alpha to 255 leaves the rainbow sentinel: from it, typing red 10 gives
				// opaque (10,255,255).
				c.A = 255;

				if (sliderChanging)
				{
					// While a slider is dragged, only the controls follow; Color stays unchanged
					// until mouse up.
					SetControlsToColor(c);
				}
				else
				{
					Preset(c);
				}
			}
		}

		private void txtGreen_TextChanged(object sender, TextChangedEventArgs e)
		{
			byte b;
			if (byte.TryParse(txtGreen.Text, out b))
			{
				Color c = Color;
				c.G = b;
				c.A = 255;

				if (sliderChanging)
				{
					SetControlsToColor(c);
				}
				else
				{
					Preset(c);
				}
			}
		}

		private void txtBlue_TextChanged(object sender, TextChangedEventArgs e)
		{
			byte b;
			if (byte.TryParse(txtBlue.Text, out b))
			{
				Color c = Color;
				c.B = b;
				c.A = 255;

				if (sliderChanging)
				{
					SetControlsToColor(c);
				}
				else
				{
					Preset(c);
				}
			}
		}

		private void sldRed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Writing the text runs txtRed_TextChanged unless SetControlsToColor has detached it.
			txtRed.Text = ((int)sldRed.Value).ToString();
		}

		private void sldBlue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			txtBlue.Text = ((int)sldBlue.Value).ToString();
		}

		private void sldGreen_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			txtGreen.Text = ((int)sldGreen.Value).ToString();
		}


		private void sldRed_MouseUp(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = false;
			// Commits all three slider values at once, each cast from double to byte.
			Color = Color.FromRgb((byte)sldRed.Value, (byte)sldGreen.Value, (byte)sldBlue.Value);
		}

		private void sldGreen_MouseUp(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = false;
			Color = Color.FromRgb((byte)sldRed.Value, (byte)sldGreen.Value, (byte)sldBlue.Value);
		}

		private void sldBlue_MouseUp(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = false;
			Color = Color.FromRgb((byte)sldRed.Value, (byte)sldGreen.Value, (byte)sldBlue.Value);
		}

		private void sldRed_MouseDown(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = true;
		}

		private void sldGreen_MouseDown(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = true;
		}

		private void sldBlue_MouseDown(object sender, MouseButtonEventArgs e)
		{
			sliderChanging = true;
		}
	}
}
