/*
 * Tests Form1 by showing a real instance for each test and reaching its private fields, menu items
 * and handlers through reflection. A test writes layout text to a temporary file and hands it to
 * ReadLayoutFile. It then renders drawNetwork into a bitmap and samples pixel brightness at points
 * that At computes from nodeLoc and the min/max bounds, scaled to the panel size. CloseEachBox
 * runs a UI timer that closes and counts any dialog a menu click or a bad file opens. Dispose
 * releases the form and deletes the last file written.
 */
namespace KNOTlayout.Tests
	{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Xunit;

	/// <summary>
	/// Drives Form1 as Main creates it, shown on the X display, through its own handlers.
	/// </summary>
	public class Form1Tests : IDisposable
		{
		// nodes 1 and 2 are joined by a weak link (1), 2 and 3 by a strong one (9)
		private const String Sample = "3 2\n0 0 Alpha\n10 0 Beta node\n10 10.5 Gamma\n1 2 1\n2 3 9\n";
		/// <summary>
		/// xUnit builds a new test-class instance for every test, so each test starts with its own
		/// fresh form.
		/// </summary>
		private Form1 form = new Form1();
		private String path;

		public Form1Tests()
			{
			form.Show();
			// Lets the messages queued by Show, such as layout and painting, run before a test
			// reads sizes or positions.
			Application.DoEvents();
			}

		public void Dispose()
			{
			form.Dispose();
			// path stays null in tests that never call Open.
			if (path != null) File.Delete(path);
			}

		private object Get(String name)
			{
			// GetField returns null when no private instance field has that name, so a misspelt
			// name fails with a NullReferenceException.
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			}

		private void Call(String name, params object[] args)
			{
			// Invoke wraps any exception thrown by the handler in a TargetInvocationException, and
			// args must match the method's parameters.
			typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
			}

		private Panel Panel(String name) { return (Panel)Get(name); }
		private MenuItem Menu(String name) { return (MenuItem)Get(name); }

		private void Open(String text)
			{
			path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lo");
			File.WriteAllText(path, text);
			// Clearing the labels first means the later control counts see only what this read
			// added, not what an earlier Open left.
			Panel("layoutGraphPanel").Controls.Clear();
			Call("ReadLayoutFile", path);
			// Runs the repaint and layout the read queued before the test inspects the form.
			Application.DoEvents();
			}

		// the graph as drawNetwork draws it, the size of the panel
		private Bitmap Drawn()
			{
			// A bitmap the size of the panel lets the points from At address the same pixels the
			// panel shows.
			Bitmap b = new Bitmap(Panel("layoutGraphPanel").Width, Panel("layoutGraphPanel").Height);
			using (Graphics g = Graphics.FromImage(b)) Call("drawNetwork", g);
			return b;
			}

		private static bool Dark(Bitmap b, int x, int y)
			{
			// Checks the 3 by 3 square around (x, y), so a line drawn one pixel off the computed
			// point still counts. x and y must be at least 1 inside each edge, or GetPixel throws.
			for (int i = x - 1; i <= x + 1; i++)
				for (int j = y - 1; j <= y + 1; j++)
					if (b.GetPixel(i, j).GetBrightness() < 0.5) return true;
			return false;
			}

		private static int DarkIn(Bitmap b, Rectangle r)
			{
			int dark = 0;
			for (int x = r.Left; x < r.Right; x++)
				for (int y = r.Top; y < r.Bottom; y++)
					if (b.GetPixel(x, y).GetBrightness() < 0.5) dark++;
			return dark;
			}

		// where node i is drawn on the panel
		private Point At(int i)
			{
			return At(i, Panel("layoutGraphPanel").Size);
			}

		private Point At(int i, Size p)
			{
			// Maps each coordinate linearly from [min, max] onto [0, panel size] and truncates it
			// to int. With minX 0, maxX 10 and a 400-pixel width, x 5 lands at 200.
			double[,] loc = (double[,])Get("nodeLoc");
			double minX = (double)Get("minX"), maxX = (double)Get("maxX");
			double minY = (double)Get("minY"), maxY = (double)Get("maxY");
			return new Point((int)((loc[i,0] - minX)*(p.Width/(maxX-minX))), (int)((loc[i,1] - minY)*(p.Height/(maxY-minY))));
			}

		// closes each box or dialog that opens over the form, as its close button does
		private Timer CloseEachBox(Action closed)
			{
			// A Windows Forms timer ticks on the UI thread, so it still fires inside a modal
			// dialog's message loop. Each tick closes at most one dialog, after counting it. The
			// caller's using disposes the timer, which stops it.
			Timer closer = new Timer();
			closer.Interval = 200;
			closer.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					if (f != form && f.Visible) { closed(); f.Close(); return; }
				};
			closer.Start();
			return closer;
			}

		private static Point Centre(Control c)
			{
			// Left and Top are relative to the parent, so the centre is in the panel's
			// coordinates, the same space At uses.
			return new Point(c.Left + c.Width/2, c.Top + c.Height/2);
			}

		private static Point Between(Point a, Point b)
			{
			return new Point((a.X + b.X)/2, (a.Y + b.Y)/2);
			}

		[Fact]
		public void StartShowsAnEmptyWhiteGraph()
			{
			// With no file loaded the caption ends with the separating spaces seen in the loaded
			// title, so Trim removes them.
			Assert.Equal("Graph of:", form.Text.Trim());
			Assert.Equal(new[] {"&File", "Layout"}, new[] {form.Menu.MenuItems[0].Text, form.Menu.MenuItems[1].Text});
			Bitmap b = Drawn();
			Assert.Equal(Color.White.ToArgb(), b.GetPixel(b.Width/2, b.Height/2).ToArgb());
			}

		[Fact]
		public void OpenShowsEveryNodeNameAtItsPlaceWithAllLinks()
			{
			// Turning the filter on first shows that opening a file resets it: menuItem3 is
			// checked again and the weak link is drawn.
			Menu("menuItem6").PerformClick();
			Open(Sample);
			Assert.Equal("Graph of:  " + path, form.Text);
			Label[] labels = (Label[])Get("nodeLabels");
			Assert.Equal(new[] {"Alpha", "Beta node", "Gamma"}, Array.ConvertAll(labels, l => l.Text));
			for (int i = 0; i < 3; i++)
				{
				Assert.Same(Panel("layoutGraphPanel"), labels[i].Parent);
				// The one-pixel slack allows for halving integer label sizes when a label is
				// centred.
				Assert.InRange(Centre(labels[i]).X - At(i).X, -1, 1);
				Assert.InRange(Centre(labels[i]).Y - At(i).Y, -1, 1);
				Assert.True(new Rectangle(Point.Empty, Panel("layoutGraphPanel").Size).Contains(labels[i].Bounds));
				}
			Assert.True(Menu("menuItem3").Checked);
			Assert.True(Dark(Drawn(), Between(At(0), At(1)).X, Between(At(0), At(1)).Y));

			// a cancelled Open keeps the graph that is shown
			int dialogs = 0;
			// Closing the open-file dialog returns Cancel, and exactly one dialog must appear.
			using (CloseEachBox(() => dialogs++)) Menu("menuOpen").PerformClick();
			Assert.Equal(1, dialogs);
			Assert.Equal(3, Panel("layoutGraphPanel").Controls.Count);
			Assert.True(Dark(Drawn(), Between(At(0), At(1)).X, Between(At(0), At(1)).Y));
			}

		[Fact]
		public void LabelToggleSwapsNamesForSquaresAndBack()
			{
			// before any file too
			Menu("menuItem2").PerformClick();
			Menu("menuItem2").PerformClick();
			Open(Sample);
			Menu("menuItem2").PerformClick();
			Assert.Empty(Panel("layoutGraphPanel").Controls);
			// With names off there are no labels, and node 2's place is painted YellowGreen.
			Assert.Equal(Color.YellowGreen.ToArgb(), Drawn().GetPixel(At(1).X, At(1).Y).ToArgb());
			Menu("menuItem2").PerformClick();
			Assert.Equal(3, Panel("layoutGraphPanel").Controls.Count);
			Assert.True(Menu("menuItem2").Checked);
			}

		[Fact]
		public void TopLinksFilterDropsTheWeakLink()
			{
			Open(Sample);
			Point weak = Between(At(0), At(1)), strong = Between(At(1), At(2));
			// menuItem6 and menuItem3 act as an exclusive pair. The filter hides the link of
			// weight 1 and keeps the link of weight 9.
			Menu("menuItem6").PerformClick();
			Bitmap b = Drawn();
			Assert.False(Dark(b, weak.X, weak.Y));
			Assert.True(Dark(b, strong.X, strong.Y));
			Assert.False(Menu("menuItem3").Checked);
			Menu("menuItem3").PerformClick();
			Assert.True(Dark(Drawn(), weak.X, weak.Y));
			Assert.False(Menu("menuItem6").Checked);
			}

		[Fact]
		public void LensOpensMovesZoomsAndCloses()
			{
			Open(Sample);
			Panel lens = Panel("fishEyePanel"), large = Panel("largeLayoutPanel");
			Point click = At(1);
			// The sender is passed as null, so these handlers must not rely on it.
			Call("layoutGraphPanel_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, click.X, click.Y, 0));
			Assert.True(lens.Visible);
			Assert.InRange(Centre(lens).X - click.X, -1, 1);
			Assert.InRange(Centre(lens).Y - click.Y, -1, 1);

			// the enlarged view shows node 2 at the lens' centre, its name in a box
			Point node = At(1, large.Size);
			// The lens centre in lens coordinates, minus the enlarged panel's offset inside the
			// lens, gives a point in the enlarged panel. That point must fall within 4 pixels of
			// node 2.
			Assert.InRange(lens.ClientSize.Width/2 - large.Left - node.X, -4, 4);
			Assert.InRange(lens.ClientSize.Height/2 - large.Top - node.Y, -4, 4);
			Bitmap b = new Bitmap(large.Width, large.Height);
			using (Graphics g = Graphics.FromImage(b)) Call("largeDrawNetwork", g);
			Label name = ((Label[])Get("largeNodeLabels"))[1];
			Rectangle box = new Rectangle(node.X - name.Width/2, node.Y - name.Height/2, name.Width, name.Height);
			// A pixel just inside the box's corner has the control colour of the label background,
			// and the dark pixels inside the box are its text.
			Assert.Equal(SystemColors.Control.ToArgb(), b.GetPixel(box.X + 1, box.Y + 1).ToArgb());
			Assert.True(DarkIn(b, box) > 5);

			Point lensAt = lens.Location, viewAt = large.Location;
			Call("largeLayoutPanel_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 50, 50, 0));
			Call("largeLayoutPanel_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 60, 55, 0));
			// After the two drag points the lens has moved by their difference, (10, 5), while the
			// enlarged view moved the other way.
			Assert.Equal(new Point(lensAt.X + 10, lensAt.Y + 5), lens.Location);
			Assert.True(large.Left < viewAt.X && large.Top < viewAt.Y);
			Call("largeLayoutPanel_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 60, 55, 0));

			Size view = large.Size;
			Call("largeLayoutPanel_MouseWheel", null, new MouseEventArgs(MouseButtons.None, 0, 60, 55, 120));
			// One wheel notch with no button held shrinks the enlarged view by 120 by 90, keeping
			// a 4:3 step.
			Assert.Equal(new Size(view.Width - 120, view.Height - 90), large.Size);

			Size lensSize = lens.Size;
			Call("largeLayoutPanel_MouseDown", null, new MouseEventArgs(MouseButtons.Middle, 1, 60, 55, 0));
			Call("largeLayoutPanel_MouseWheel", null, new MouseEventArgs(MouseButtons.Middle, 0, 60, 55, -120));
			// With the middle button held, a backward notch resizes the lens instead, growing it
			// by 40 by 30.
			Assert.Equal(new Size(lensSize.Width + 40, lensSize.Height + 30), lens.Size);

			Call("layoutGraphPanel_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			// A second left click on the main panel hides the lens.
			Assert.False(lens.Visible);
			}

		[Fact]
		public void ResizeFitsTheGraphToTheNewPanel()
			{
			Open(Sample);
			Label far = ((Label[])Get("nodeLabels"))[2];
			Point before = Centre(far);
			form.ClientSize = new Size(form.ClientSize.Width/2, form.ClientSize.Height/2);
			Application.DoEvents();
			// Node 3 sits at the largest coordinates, so halving the window moves its label up and
			// left, onto the new At(2).
			Assert.True(Centre(far).X < before.X && Centre(far).Y < before.Y);
			Assert.InRange(Centre(far).X - At(2).X, -1, 1);
			Assert.InRange(Centre(far).Y - At(2).Y, -1, 1);
			}

		[Fact]
		public void BadFileIsReportedAndDrawsNothing()
			{
			String[] bad = {
				"3 2\n0 0 Alpha\n10 0 Beta\n",			// a line is missing
				"2 1\n0 0 Alpha\n10 Beta\n1 2 3\n",		// a value is missing
				"2 1\n0 0 Alpha\n10 x Beta\n1 2 3\n",	// not a number
				"2 1\n0 0 Alpha\n10 0 Beta\n1 7 3\n" };	// no node 7
			foreach (String text in bad)
				{
				// A good graph is loaded first, so each case proves that a bad read clears it: the
				// count is zero, the title is reset and there are no labels.
				Open(Sample);
				int boxes = 0;
				using (CloseEachBox(() => boxes++)) Open(text);
				Assert.Equal(1, boxes);
				Assert.Equal(0, (int)Get("nodeCt"));
				Assert.Equal("Graph of:", form.Text.Trim());
				Assert.Empty(Panel("layoutGraphPanel").Controls);
				}
			}

		[Fact]
		public void PrintedPageHoldsLinksAndNames()
			{
			Open(Sample);
			Menu("menuItem6").PerformClick();
			// The page is 850 by 1100 hundredths of an inch, with one-inch margins leaving a 650
			// by 900 area.
			Bitmap page = new Bitmap(850, 1100);
			Rectangle margins = new Rectangle(100, 100, 650, 900);
			using (Graphics g = Graphics.FromImage(page))
				{
				g.Clear(Color.White);
				Call("printDocument1_PrintPage", null, new System.Drawing.Printing.PrintPageEventArgs(g, margins, new Rectangle(0, 0, 850, 1100), null));
				}
			// The print scales the panel's width onto the 650-unit margin width. With a 520-pixel
			// panel the scale is 1.25, so x 200 lands at 100 + 250 = 350.
			double scale = 650.0/Panel("layoutGraphPanel").Width;
			Point weak = Between(At(0), At(1)), strong = Between(At(1), At(2));
			Assert.False(Dark(page, 100 + (int)(weak.X*scale), 100 + (int)(weak.Y*scale)));
			Assert.True(Dark(page, 100 + (int)(strong.X*scale), 100 + (int)(strong.Y*scale)));
			// Alpha has no link shown: what is dark around it is its name
			Label name = ((Label[])Get("nodeLabels"))[0];
			Assert.True(DarkIn(page, new Rectangle(100 + (int)(name.Left*scale), 100 + (int)(name.Top*scale), (int)(name.Width*scale), (int)(name.Height*scale))) > 5);
			// The corners outside the margins stay white, so nothing is drawn past them.
			Assert.True(page.GetPixel(50, 50).ToArgb() == Color.White.ToArgb() && page.GetPixel(800, 1050).ToArgb() == Color.White.ToArgb());
			}

		[Fact]
		public void ExitClosesTheWindow()
			{
			Menu("menuExit").PerformClick();
			// Closing a form shown without ShowDialog also disposes it.
			Assert.True(form.IsDisposed);
			}
		}
	}
