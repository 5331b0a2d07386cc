/*
 * Reads a layout file of node coordinates and weighted links, then draws the graph stretched to
 * fill the form, with node names as label controls or as small squares. Clicking the graph opens a
 * magnifier panel that shows a much larger drawing of the same graph. The magnifier can be dragged
 * with the left button and zoomed with the mouse wheel. All drawing shares the node arrays, the
 * padded bounding box minX..maxY and the link threshold showLinks, which ReadLayoutFile and the
 * link menu items fill in. Printing renders the same drawing to a bitmap and scales it to the
 * page.
 */
namespace KNOTlayout
	{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
		{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.MainMenu        mainMenu1;
		private System.Windows.Forms.MenuItem        menuFile;
		private System.Windows.Forms.MenuItem        menuOpen;
		private System.Windows.Forms.MenuItem        menuPrint;
		private System.Windows.Forms.MenuItem        menuItem4;
		private System.Windows.Forms.MenuItem        menuExit;
		private System.Windows.Forms.OpenFileDialog  openFileDialog1;
		private System.Windows.Forms.PrintDialog     printDialog1;
		private System.Drawing.Printing.PrintDocument printDocument1;
		/// <summary>
		/// Set by ReadLayoutFile and reset to zero when a read fails, so every drawing loop then
		/// draws nothing.
		/// </summary>
		private int                                  nodeCt;
		private int                                  linkCt;
		/// <summary>
		/// Bounding box of all node coordinates, widened by 10% on each side; drawing maps a
		/// coordinate v to pixels as (v-min)*panelSize/(max-min).
		/// </summary>
		private double                               minX;
		private double                               maxX;
		private double                               maxY;
		private double                               minY;
		/// <summary>
		/// Row i holds node i's x in column 0 and y in column 1; names and both label arrays share
		/// the same index.
		/// </summary>
		private double[,]                            nodeLoc;
		private String[]                             nodeNames;
		private Label[]                              nodeLabels = new Label[0];
		private Label[]                              largeNodeLabels;
		/// <summary>
		/// Columns 0 and 1 are zero-based node indices and column 2 is the link's integer weight.
		/// </summary>
		private int[,]                               linkData;
		private double                               linkMin;
		private double                               linkMax;
		/// <summary>
		/// Links whose weight is less than or equal to this value are skipped by both drawing
		/// methods.
		/// </summary>
		private int                                  showLinks;
		private bool                                 showLabels = true;
		private System.Windows.Forms.Panel layoutGraphPanel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// A Width of -1 makes the next largeDrawNetwork clear its surface first; that method
		/// stores the real size after drawing.
		/// </summary>
		private Size lastSize;
		/// <summary>
		/// Mouse button held on the large panel, stored as an int, which picks what the wheel does.
		/// </summary>
		private int mPressed=0;
		/// <summary>
		/// Last drag position in largeLayoutPanel coordinates; -1 means the next left-button move
		/// only records a start point.
		/// </summary>
		private int moveX;
		private int moveY;
		private bool drawToggle = true;
		private int[] CDMortvalues = new int[] {95,0,0,0,0,0,0,0,0,94,94,95};
		private int initializing = 0;
		private int gWidth = 300;
		private int gHeight = 330;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Panel fishEyePanel;
		private System.Windows.Forms.Panel largeLayoutPanel;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;

		public Form1()
			{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Makes the first drawing of the large panel clear it before painting.
			lastSize.Width = -1;
			}

		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if(components != null)
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
			}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.layoutGraphPanel = new System.Windows.Forms.Panel();
			this.fishEyePanel = new System.Windows.Forms.Panel();
			this.largeLayoutPanel = new System.Windows.Forms.Panel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuOpen = new System.Windows.Forms.MenuItem();
			this.menuPrint = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.fishEyePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// layoutGraphPanel
			// 
			this.layoutGraphPanel.BackColor = System.Drawing.SystemColors.Window;
			this.layoutGraphPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.layoutGraphPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutGraphPanel.Location = new System.Drawing.Point(0, 0);
			this.layoutGraphPanel.Name = "layoutGraphPanel";
			this.layoutGraphPanel.Size = new System.Drawing.Size(848, 558);
			this.layoutGraphPanel.TabIndex = 0;
			this.layoutGraphPanel.StyleChanged += new System.EventHandler(this.layoutGraphPanel_StyleChanged);
			this.layoutGraphPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.layoutGraphPanel_Paint);
			this.layoutGraphPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layoutGraphPanel_MouseDown);
			// 
			// fishEyePanel
			// 
			this.fishEyePanel.BackColor = System.Drawing.Color.White;
			this.fishEyePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.fishEyePanel.Controls.Add(this.largeLayoutPanel);
			this.fishEyePanel.Location = new System.Drawing.Point(70, 52);
			this.fishEyePanel.Name = "fishEyePanel";
			this.fishEyePanel.Size = new System.Drawing.Size(320, 240);
			this.fishEyePanel.TabIndex = 0;
			this.fishEyePanel.Visible = false;
			this.fishEyePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.fishEyePanel_MouseMove);
			// 
			// largeLayoutPanel
			// 
			this.largeLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.largeLayoutPanel.Location = new System.Drawing.Point(-87, -79);
			this.largeLayoutPanel.Name = "largeLayoutPanel";
			this.largeLayoutPanel.Size = new System.Drawing.Size(3200, 2400);
			this.largeLayoutPanel.TabIndex = 0;
			this.largeLayoutPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.largeLayoutPanel_MouseUp);
			this.largeLayoutPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.largeLayoutPanel_Paint);
			this.largeLayoutPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.largeLayoutPanel_MouseMove);
			this.largeLayoutPanel.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.largeLayoutPanel_MouseWheel);
			this.largeLayoutPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.largeLayoutPanel_MouseDown);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuItem1});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuOpen,
            this.menuPrint,
            this.menuItem4,
            this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuOpen
			// 
			this.menuOpen.Index = 0;
			this.menuOpen.Text = "&Open...";
			this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
			// 
			// menuPrint
			// 
			this.menuPrint.Index = 1;
			this.menuPrint.Text = "&Print...";
			this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 3;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem5,
            this.menuItem3,
            this.menuItem6,
            this.menuItem7,
            this.menuItem8});
			this.menuItem1.Text = "Layout";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Checked = true;
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Show node labels";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// menuItem3
			// 
			this.menuItem3.Checked = true;
			this.menuItem3.Index = 2;
			this.menuItem3.RadioCheck = true;
			this.menuItem3.Text = "Show all links";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 3;
			this.menuItem6.RadioCheck = true;
			this.menuItem6.Text = "Show top 25%";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 4;
			this.menuItem7.RadioCheck = true;
			this.menuItem7.Text = "Show top 50%";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 5;
			this.menuItem8.RadioCheck = true;
			this.menuItem8.Text = "Show top 75%";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// printDialog1
			// 
			this.printDialog1.Document = this.printDocument1;
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(848, 558);
			this.Controls.Add(this.layoutGraphPanel);
			this.Controls.Add(this.fishEyePanel);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Graph of:  ";
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.fishEyePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		//
		// The main entry point for the application.
		//
		[STAThread]
		static void Main()
			{
			Application.Run(new Form1());
			}

		private void layoutGraphDraw() {
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);
		}

		/// <summary>
		/// Clears the target, draws each link above the threshold as a black line, then for each
		/// node either moves its label so the label is centred on the point or fills an 8x8 square.
		/// Example: x=5 with minX=0, maxX=10 on an 800-pixel-wide panel gives horz=80 and pt.X=400.
		/// Any exception is written to the console and the rest of the drawing is skipped.
		/// </summary>
		private void drawNetwork(Graphics g) {
			Point   oldLoc = new Point(0,0);
			SolidBrush brush = new SolidBrush(Color.Black);
			double vert = lastSize.Height/(maxY-minY);
			double horz = lastSize.Width/(maxX-minX);
			double lle,urx,ury;
			double  llx=30,llxUL = 120, llxC = 15,llyC=llxUL - llxC;

			try {
				Point pt = new Point(30,30);
				Point pt1 = new Point (200,200);
				Pen blackPen = new Pen(Color.Black, 1f);
				int i;
				g.Clear(Color.White);
				brush.Color = Color.YellowGreen;
				// Scale comes from the panel's current size, so a resize stretches the graph to
				// the new shape.
				vert = layoutGraphPanel.Height/(maxY-minY);
				horz = layoutGraphPanel.Width/(maxX-minX);
				//draw links first, so they are under the nodes
				for (i=0; i<linkCt; i++) {
					if (linkData[i, 2] <= showLinks) continue;
					pt.X =  (int)((nodeLoc[linkData[i,0],0] - minX)*horz);
					pt.Y =  (int)((nodeLoc[linkData[i,0],1] - minY)*vert);
					pt1.X = (int)((nodeLoc[linkData[i,1],0] - minX)*horz);
					pt1.Y = (int)((nodeLoc[linkData[i,1],1] - minY)*vert);
					g.DrawLine(blackPen, pt, pt1);
				}
				for (i=0; i<nodeCt; i++) {
					pt.X =  (int)((nodeLoc[i,0] - minX)*horz);
					pt.Y =  (int)((nodeLoc[i,1] - minY)*vert);
					if (pt.Y > layoutGraphPanel.Height) {
						System.Console.WriteLine("x = " + nodeLoc[i,0] + "   y = " + nodeLoc[i,1] +
							"   nodeName = " + nodeNames[i]);
					}
					// Labels are child controls and are not painted through g, which is why
					// printing draws them separately.
					if (showLabels) 
						nodeLabels[i].Location = new Point(pt.X - nodeLabels[i].Size.Width/2,pt.Y- nodeLabels[i].Size.Height/2);
					else g.FillRectangle(brush, pt.X-4, pt.Y-4, 8, 8 );
				}
			} 
			catch(Exception e) {
				System.Console.WriteLine("Got exception: " + e.ToString());
			}

		}
 
		/// <summary>
		/// Clears the bounds and the previous file's label controls before the new file is read.
		/// </summary>
		private void menuOpen_Click(object sender, System.EventArgs e) {
			openFileDialog1.Filter = "PCKnot Layout files |*.lo";
			if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
				minX = maxX = maxY = minY = 0;
				if (layoutGraphPanel.HasChildren) layoutGraphPanel.Controls.Clear();
				ReadLayoutFile(openFileDialog1.FileName);
			
			}
		}

		/// <summary>
		/// Reads the first line as node count and link count, then one line "x y name" per node and
		/// one line "from to weight" per link. Link node numbers are 1-based in the file.
		/// Coordinates are parsed with the invariant culture, so their decimal mark is a point. Any
		/// parse or range error lands in the catch.
		/// </summary>
		private void ReadLayoutFile(String fileName) {
			System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
			String[] lines, f;
			int i, n = 0;
			try {
				lines = System.IO.File.ReadAllLines(fileName);
				// n tracks the current line index so an error can report the line as n+1.
				f = layoutLine(lines, n, 2);
				nodeCt = int.Parse(f[0]);
				linkCt = int.Parse(f[1]);
				nodeLoc = new double[nodeCt,2];
				nodeNames = new String[nodeCt];
				linkData = new int[linkCt,3];
				for (i=0; i<nodeCt; i++) {
					f = layoutLine(lines, ++n, 3);
					nodeLoc[i,0] = double.Parse(f[0], inv);
					nodeLoc[i,1] = double.Parse(f[1], inv);
					nodeNames[i] = f[2].Trim();
				}
				for (i=0; i<linkCt; i++) {
					f = layoutLine(lines, ++n, 3);
					linkData[i,0] = int.Parse(f[0]) - 1;
					linkData[i,1] = int.Parse(f[1]) - 1;
					linkData[i,2] = int.Parse(f[2]);
					if (linkData[i,0] < 0 || linkData[i,0] >= nodeCt || linkData[i,1] < 0 || linkData[i,1] >= nodeCt)
						throw new FormatException("a link names a node that is not there");
					// The first link seeds both linkMin and linkMax; later links widen the range.
					if (i == 0 || linkData[i,2] < linkMin) linkMin = linkData[i,2];
					if (i == 0 || linkData[i,2] > linkMax) linkMax = linkData[i,2];
				}
			}
			catch(Exception e) {
				// After a failure the form shows an empty graph with a plain title, and the
				// message names the 1-based line that failed.
				nodeCt = linkCt = 0;
				nodeLabels = largeNodeLabels = new Label[0];
				this.Text = "Graph of:  ";
				layoutGraphDraw();
				MessageBox.Show(this, "Could not read " + fileName + "\nline " + (n+1) + ": " + e.Message, "KNOTlayout");
				return;
			}
			nodeLabels = new Label[nodeCt];
			largeNodeLabels = new Label[nodeCt];
			Font font = new Font(this.Font.FontFamily,7,FontStyle.Regular);
			Font largeFont = new Font(this.Font.FontFamily,8,FontStyle.Regular);
			for (i=0; i<nodeCt; i++) {
				// The first node seeds all four bounds.
				if (i == 0 || nodeLoc[i,0] < minX) minX = nodeLoc[i,0];
				if (i == 0 || nodeLoc[i,0] > maxX) maxX = nodeLoc[i,0];
				if (i == 0 || nodeLoc[i,1] < minY) minY = nodeLoc[i,1];
				if (i == 0 || nodeLoc[i,1] > maxY) maxY = nodeLoc[i,1];
				nodeLabels[i] = new Label();
				nodeLabels[i].Text = nodeNames[i];
				nodeLabels[i].Font = font;
				nodeLabels[i].AutoSize = true;
				largeNodeLabels[i] = new Label();
				largeNodeLabels[i].Text = nodeNames[i];
				largeNodeLabels[i].Font = largeFont;
				largeNodeLabels[i].AutoSize = true;
			}
			// leave room at the edges for the names
			double padX = (maxX-minX)*.1, padY = (maxY-minY)*.1;
			// Keeps max-min from being zero when every node shares an x or a y, since drawing
			// divides by it. Example: x from 0 to 100 pads by 10 to give -10..110.
			if (padX == 0) padX = 1;
			if (padY == 0) padY = 1;
			minX -= padX;
			maxX += padX;
			minY -= padY;
			maxY += padY;
			// Labels are attached only while names are shown, matching the menu check mark.
			if (showLabels) layoutGraphPanel.Controls.AddRange(nodeLabels);
			this.Text = "Graph of:  " + fileName;
			// Starts each file with all links shown and draws it.
			menuItem3_Click(menuItem3, EventArgs.Empty);
		}

		/// <summary>
		/// Splits one line on spaces and tabs into at most count fields, and the last field keeps
		/// the rest of the line, so "1.5 2 Big Node" gives "1.5", "2" and "Big Node". A missing
		/// line or too few fields throws FormatException, which ReadLayoutFile reports.
		/// </summary>
		private String[] layoutLine(String[] lines, int n, int count) {
			if (n >= lines.Length) throw new FormatException("the line is missing");
			String[] f = lines[n].Trim().Split(new char[] {' ', '\t'}, count, StringSplitOptions.RemoveEmptyEntries);
			if (f.Length < count) throw new FormatException("a value is missing");
			return f;
		}

		private void menuPrint_Click(object sender, System.EventArgs e) {
			if (printDialog1.ShowDialog(this) == DialogResult.OK) printDocument1.Print();
		}

		/// <summary>
		/// Draws the graph into a bitmap the size of the panel. Labels are added as white boxes
		/// with black text. The image is scaled by the smaller of the two margin ratios to keep its
		/// shape. Example: a 848x558 bitmap in 650x900 margins uses min(0.766, 1.61)=0.766.
		/// </summary>
		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
			// draw the page as a bitmap: text drawn straight on the printer lands in the wrong place
			Bitmap page = new Bitmap(layoutGraphPanel.Width, layoutGraphPanel.Height);
			Graphics g = Graphics.FromImage(page);
			drawNetwork(g);
			for (int i=0; showLabels && i<nodeCt; i++) {
				g.FillRectangle(Brushes.White, new Rectangle(nodeLabels[i].Location, nodeLabels[i].Size));
				g.DrawString(nodeLabels[i].Text, nodeLabels[i].Font, Brushes.Black, nodeLabels[i].Location);
			}
			Rectangle m = e.MarginBounds;
			double scale = Math.Min((double)m.Width/page.Width, (double)m.Height/page.Height);
			e.Graphics.DrawImage(page, m.X, m.Y, (int)(page.Width*scale), (int)(page.Height*scale));
		}

		private void menuExit_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		private void Form1_Resize(object sender, System.EventArgs e) {
			layoutGraphDraw();
		}

		private void layoutGraphPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			layoutGraphDraw();
		}

		/// <summary>
		/// Each click on the Layout menu makes the window 25 pixels wider and taller and writes the
		/// new size to the console.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e) {
			Size z = this.Size;
			z.Height += 25;
			z.Width += 25;
			this.Size = z;
			System.Console.WriteLine("Size = " + this.Size.ToString());
		}

		/// <summary>
		/// Toggles names. Controls.Clear removes the labels, since the panel holds no other
		/// children, and drawNetwork then draws squares in their place.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e) {
			if (!((MenuItem)sender).Checked) {
				layoutGraphPanel.Controls.AddRange(nodeLabels);
				((MenuItem)sender).Checked = showLabels = true;
			}
			else {
				layoutGraphPanel.Controls.Clear();
				((MenuItem)sender).Checked = showLabels = false;
			}
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);

		}
		private void menuTR_Click(object sender, System.EventArgs e) {
			layoutGraphPanel.Location = new Point(-1275,0);
		}

		private void menuTL_Click(object sender, System.EventArgs e) {
			layoutGraphPanel.Location = new Point(000,0);
		}

		private void menuBL_Click(object sender, System.EventArgs e) {
			layoutGraphPanel.Location = new Point(000,-900);
		}

		private void menuBR_Click(object sender, System.EventArgs e) {
			layoutGraphPanel.Location = new Point(-1275,-900);
		}

		/// <summary>
		/// linkMin-1 lets every weight pass the "greater than showLinks" test, so all links are
		/// drawn.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e) {
			showLinks = (int)linkMin-1;
			menuItem3.Checked = true;
			menuItem6.Checked = false;
			menuItem7.Checked = false;
			menuItem8.Checked = false;
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);
		}

		/// <summary>
		/// Example with weights 1..20: (20-1+1)*.25 = 5 gives showLinks=15, so weights 16..20 are
		/// drawn. This item also redraws the magnifier.
		/// </summary>
		private void menuItem6_Click(object sender, System.EventArgs e) {
			((MenuItem)sender).Checked = true;
			menuItem3.Checked = false;
			menuItem7.Checked = false;
			menuItem8.Checked = false;
			showLinks = (int)linkMax - (int)((linkMax-linkMin+1)*.25);
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);
			g = largeLayoutPanel.CreateGraphics();
			largeDrawNetwork(g);
		}

		private void menuItem7_Click(object sender, System.EventArgs e) {
			// With weights 1..20 this gives 20-10 = 10, so weights 11..20 are drawn.
			showLinks = (int)linkMax - (int)((linkMax-linkMin+1)*.5);
			((MenuItem)sender).Checked = true;
			menuItem3.Checked = false;
			menuItem6.Checked = false;
			menuItem8.Checked = false;
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);
		}

		private void menuItem8_Click(object sender, System.EventArgs e) {
			// With weights 1..20 this gives 20-15 = 5, so weights 6..20 are drawn.
			showLinks = (int)linkMax - (int)((linkMax-linkMin+1)*.75);
			((MenuItem)sender).Checked = true;
			menuItem3.Checked = false;
			menuItem6.Checked = false;
			menuItem7.Checked = false;
			Graphics g = layoutGraphPanel.CreateGraphics();
			drawNetwork(g);
		}

		/// <summary>
		/// Ignores the event arguments and draws through CreateGraphics, so
		/// layoutGraphPanel_MouseDown can call it with nulls.
		/// </summary>
		private void largeLayoutPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			Graphics g = largeLayoutPanel.CreateGraphics();
			largeDrawNetwork(g);
		}

		/// <summary>
		/// Uses the same coordinate mapping as drawNetwork onto the large panel. Each node becomes
		/// a 19-pixel-high Control-coloured box the width of its large label, with its name in
		/// 8-point text. The box is centred using that label's size. The surface is cleared only
		/// when lastSize.Width is -1.
		/// </summary>
		private void largeDrawNetwork(Graphics g) {
			Point   oldLoc = new Point(0,0);
			SolidBrush brush = new SolidBrush(Color.White);
			SolidBrush textBrush = new SolidBrush(Color.White);
			Font font = new Font(this.Font.FontFamily,8,FontStyle.Regular);
			double vert=0, horz=0,lle,urx,ury;
			double  llx=30,llxUL = 120, llxC = 15,llyC=llxUL - llxC;

			try {

				Point pt = new Point(30,30);
				Point pt1 = new Point (200,200);
				Pen whitePen = new Pen(Color.White, 1f);
				int i;
				if (lastSize.Width == -1) g.Clear(Color.White);
				brush.Color = SystemColors.Control;
				textBrush = new SolidBrush(Color.Black);
				whitePen = new Pen(Color.Black, 1f);
				vert = largeLayoutPanel.Height/(maxY-minY);
				horz = largeLayoutPanel.Width/(maxX-minX);
				//draw links first, so they are under the nodes
				for (i=0; i<linkCt; i++) {
					if (linkData[i, 2] <= showLinks) continue;
					pt.X =  (int)((nodeLoc[linkData[i,0],0] - minX)*horz);
					pt.Y =  (int)((nodeLoc[linkData[i,0],1] - minY)*vert);
					pt1.X = (int)((nodeLoc[linkData[i,1],0] - minX)*horz);
					pt1.Y = (int)((nodeLoc[linkData[i,1],1] - minY)*vert);
					g.DrawLine(whitePen, pt, pt1);
				}
				for (i=0; i<nodeCt; i++) {
					pt.X =  (int)((nodeLoc[i,0] - minX)*horz);
					pt.Y =  (int)((nodeLoc[i,1] - minY)*vert);
					g.FillRectangle(brush, pt.X - largeNodeLabels[i].Size.Width/2, pt.Y - largeNodeLabels[i].Size.Height/2, 
						largeNodeLabels[i].Size.Width,19);
					g.DrawString(largeNodeLabels[i].Text,font,textBrush, pt.X- largeNodeLabels[i].Size.Width/2+2,pt.Y -largeNodeLabels[i].Size.Height/2+2);
				}
				lastSize = largeLayoutPanel.Size;
			} 
			catch(Exception e) {
				System.Console.WriteLine("Got exception: " + e.ToString());
			}

		}

		/// <summary>
		/// Toggles the magnifier. Example: a click at (424,279) on 848x558 maps to (1600,1200) on
		/// 3200x2400. Subtracting half of the 320x240 magnifier gives (1440,1080). The large panel
		/// is placed at (-1440,-1080), so the clicked point sits in the magnifier's centre, and the
		/// magnifier itself is centred on the click.
		/// </summary>
		private void layoutGraphPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (fishEyePanel.Visible) {
				fishEyePanel.Visible = false;
				layoutGraphDraw();
			}
			else {
				largeLayoutPanel_Paint(null, null);
				int mouseX = (int)((double)e.X/layoutGraphPanel.Size.Width*largeLayoutPanel.Size.Width);
				int mouseY= (int)((double)e.Y/layoutGraphPanel.Size.Height*largeLayoutPanel.Size.Height);
				mouseX -= fishEyePanel.Size.Width/2;
				mouseY -= fishEyePanel.Size.Height/2;
				largeLayoutPanel.Location = new Point(-mouseX, -mouseY);
				fishEyePanel.Location = new System.Drawing.Point(e.X - fishEyePanel.Size.Width/2, 
					e.Y - fishEyePanel.Size.Height/2);
				fishEyePanel.Visible = true;
				fishEyePanel.BringToFront();
				// Forces a fresh drag start after opening.
				moveX = moveY = -1;
			}
			

		}

		private void fishEyePanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			
			if (e.Button != MouseButtons.Left) return;
		}

		/// <summary>
		/// While the left button is held, moves the magnifier by the mouse delta and shifts the
		/// large panel by that delta scaled by the large/small size ratio, rounded away from zero.
		/// Because the panel moves under the cursor, the stored origin is shifted by incX-deltaX to
		/// stay in the panel's new coordinates. Example: deltaX=2 with a 3200/848 ratio gives
		/// 7.55+0.5, truncated to 8; the panel moves 8 left and moveX becomes e.X+6.
		/// </summary>
		private void largeLayoutPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			
			// Focus lets this panel receive MouseWheel events.
			largeLayoutPanel.Focus();
			if (e.Button != MouseButtons.Left) return;
			if (moveX == -1) {
				moveX = e.X;
				moveY = e.Y;
			} 
			else {
				int deltaX = 0,deltaY = 0;
				int incX=0, incY=0;
				if (moveX == e.X && moveY == e.Y) return;
				deltaX = e.X - moveX;
				deltaY = e.Y - moveY;
				moveX = e.X;
				moveY = e.Y;
				
				
				Point loc3 = fishEyePanel.Location;
				loc3.X += deltaX;
				loc3.Y += deltaY;
				fishEyePanel.Location = loc3;

				Point prevLoc2 = largeLayoutPanel.Location;
				if (deltaX != 0) incX = (int) (deltaX*(((double)largeLayoutPanel.Size.Width)/
					layoutGraphPanel.Size.Width) + 0.5*(deltaX/Math.Abs(deltaX)));
				if (deltaY != 0) incY = (int) (deltaY*(((double) largeLayoutPanel.Size.Height)/
					layoutGraphPanel.Size.Height) + 0.5*(deltaY/Math.Abs(deltaY)));
				prevLoc2.X -= incX;
				prevLoc2.Y -= incY;
				moveX += incX - deltaX;
				moveY += incY - deltaY;

				largeLayoutPanel.Location = prevLoc2;
				}
			}

		/// <summary>
		/// With the middle button held, a wheel step of +120 shrinks the magnifier by 40x30 and
		/// shifts it by half of that to stay centred. Otherwise the large panel shrinks by 120x90
		/// and is moved to keep the same relative point under the magnifier's centre. Example:
		/// X=-1440 at width 3200 becomes -1380 at 3080, so the centre stays at 0.5 of the width. A
		/// negative delta grows the panel the same way.
		/// </summary>
		private void largeLayoutPanel_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (mPressed == (int) MouseButtons.Middle) {
			Size fpSZ = fishEyePanel.Size;
			Point fpLoc = fishEyePanel.Location;
			if (e.Delta != 0) {
				int incX = -e.Delta/3;
				int incY = -e.Delta/4;
				fpSZ.Width += incX;
				fpSZ.Height += incY;
				fpLoc.X -= incX/2;
				fpLoc.Y -= incY/2;
				fishEyePanel.Size = fpSZ;
				fishEyePanel.Location = fpLoc;
				}
			}
			else {
			Size fpSZ = largeLayoutPanel.Size;
			Point fpLoc = largeLayoutPanel.Location;
			if (e.Delta != 0) {
				int incX = -e.Delta;
				int incY = -e.Delta*3/4;
				fpLoc.X = (int)(((double)(fpLoc.X-fishEyePanel.Size.Width/2)/fpSZ.Width)*(fpSZ.Width+incX) -.5);
				fpLoc.Y = (int)(((double)(fpLoc.Y-fishEyePanel.Size.Height/2)/fpSZ.Height)*(fpSZ.Height+incY) -.5);
				fpLoc.X += fishEyePanel.Size.Width/2;
				fpLoc.Y += fishEyePanel.Size.Height/2;
				fpSZ.Height += incY;
				fpSZ.Width += incX;
				// Forces the next drawing of the resized panel to clear it first.
				lastSize.Width = -1;
				largeLayoutPanel.Size = fpSZ;
				largeLayoutPanel.Location = fpLoc;
				}
			}
		}

		/// <summary>
		/// Ends a drag and the middle-button wheel mode.
		/// </summary>
		private void largeLayoutPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			moveX = moveY = -1;
			mPressed = 0;
		}

		private void layoutGraphPanel_StyleChanged(object sender, System.EventArgs e) {
			System.Console.WriteLine("GOT style change: ");
			}

		private void largeLayoutPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			mPressed = (int) e.Button;
		}

		}
	}
