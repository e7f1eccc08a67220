// Stand-in for the control maker's separate split container product (namespace C1.Win.C1SplitContainer),
// which cannot be had here. Written from the library's calls: a control that lays its panels out in order,
// each docked to a side of the space that remains, the last one filling the rest. Compiled into the library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Themes.Shared;

namespace C1.Win.C1SplitContainer
{
	public enum PanelDockStyle
	{
		Left,
		Top,
		Right,
		Bottom
	}

	/// <summary>
	/// Lays its panels out in the order of <see cref="Panels"/>: starting with the display rectangle
	/// (less the padding), each panel but the last docks to its side of the space that remains and takes
	/// SizeRatio percent of it (an equal share when SizeRatio is 0), with a splitter gap after it; the last
	/// panel fills what remains. Hidden panels are skipped.
	/// </summary>
	public class C1SplitContainer : Control, IC1ThemeControl
	{
		private const int SplitterWidth = 4;

		// Assigned in the constructor body: the base constructor may already lay out or add controls.
		private readonly C1SplitterPanelCollection _panels;

		public C1SplitContainer()
		{
			_panels = new C1SplitterPanelCollection(this);
		}

		/// <summary>
		/// The panels in layout order; adding or removing a panel here adds it to or removes it from
		/// Controls, and the other way round.
		/// </summary>
		public C1SplitterPanelCollection Panels
		{
			get { return _panels; }
		}

		/// <summary>
		/// Takes the back colour found under "C1SplitContainer\BackColor" in the theme.
		/// </summary>
		public void ThemeChanged(object newTheme)
		{
			if (newTheme != null)
			{
				BackColor = new C1ThemeProxy(newTheme).GetColor(@"C1SplitContainer\BackColor", BackColor);
			}
		}

		internal void RequestLayout()
		{
			if (_panels != null && !_panels.Updating)
			{
				PerformLayout();
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_panels != null && !_panels.Updating)
			{
				LayoutPanels();
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			C1SplitterPanel panel = e.Control as C1SplitterPanel;
			if (panel != null && _panels != null)
			{
				_panels.Attach(panel);
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			C1SplitterPanel panel = e.Control as C1SplitterPanel;
			if (panel != null && _panels != null)
			{
				_panels.Detach(panel);
			}
		}

		private void LayoutPanels()
		{
			List<C1SplitterPanel> panels = new List<C1SplitterPanel>();
			foreach (C1SplitterPanel panel in _panels)
			{
				if (panel.Shown)
				{
					panels.Add(panel);
				}
			}

			Rectangle display = DisplayRectangle;
			Padding padding = Padding;
			Rectangle rest = new Rectangle(display.X + padding.Left, display.Y + padding.Top,
				Math.Max(0, display.Width - padding.Horizontal), Math.Max(0, display.Height - padding.Vertical));

			for (int i = 0; i < panels.Count; i++)
			{
				C1SplitterPanel panel = panels[i];
				if (i == panels.Count - 1)
				{
					panel.Bounds = rest;
					break;
				}

				bool across = panel.Dock == PanelDockStyle.Left || panel.Dock == PanelDockStyle.Right;
				int length = across ? rest.Width : rest.Height;
				int left = panels.Count - i;
				int size = (panel.SizeRatio > 0)
					? (int)Math.Round(length * Math.Min(panel.SizeRatio, 100) / 100)
					: (length - (left - 1) * SplitterWidth) / left;
				if (!across)
				{
					size = Math.Max(size, panel.MinHeight);
				}
				size = Math.Max(0, Math.Min(size, length - SplitterWidth));
				int cut = Math.Min(length, size + SplitterWidth);

				switch (panel.Dock)
				{
					case PanelDockStyle.Top:
						panel.Bounds = new Rectangle(rest.X, rest.Y, rest.Width, size);
						rest.Y += cut;
						rest.Height -= cut;
						break;
					case PanelDockStyle.Right:
						panel.Bounds = new Rectangle(rest.Right - size, rest.Y, size, rest.Height);
						rest.Width -= cut;
						break;
					case PanelDockStyle.Bottom:
						panel.Bounds = new Rectangle(rest.X, rest.Bottom - size, rest.Width, size);
						rest.Height -= cut;
						break;
					default:
						panel.Bounds = new Rectangle(rest.X, rest.Y, size, rest.Height);
						rest.X += cut;
						rest.Width -= cut;
						break;
				}
			}
		}
	}

	/// <summary>
	/// The panels of a <see cref="C1SplitContainer"/> in layout order, kept in step with its Controls.
	/// </summary>
	public class C1SplitterPanelCollection : IEnumerable<C1SplitterPanel>
	{
		private readonly C1SplitContainer _owner;
		private readonly List<C1SplitterPanel> _panels = new List<C1SplitterPanel>();
		private int _updating;

		internal C1SplitterPanelCollection(C1SplitContainer owner)
		{
			_owner = owner;
		}

		public int Count
		{
			get { return _panels.Count; }
		}

		public C1SplitterPanel this[int index]
		{
			get { return _panels[index]; }
		}

		internal bool Updating
		{
			get { return _updating > 0; }
		}

		public int IndexOf(C1SplitterPanel panel)
		{
			return _panels.IndexOf(panel);
		}

		public bool Contains(C1SplitterPanel panel)
		{
			return _panels.Contains(panel);
		}

		public void Add(C1SplitterPanel panel)
		{
			Insert(_panels.Count, panel);
		}

		/// <summary>
		/// Puts the panel at the index and makes it a child of the container; a panel already here
		/// moves to the index, a panel of another container leaves that one.
		/// </summary>
		public void Insert(int index, C1SplitterPanel panel)
		{
			BeginUpdate();
			try
			{
				_panels.Remove(panel);
				index = Math.Min(index, _panels.Count);
				_panels.Insert(index, panel);
				if (panel.Parent != _owner)
				{
					_owner.Controls.Add(panel);
				}
				// Controls follow the panel order, so a walk through Controls meets the panels in order.
				_owner.Controls.SetChildIndex(panel, index);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Takes the panel out of the collection and out of the container's Controls.
		/// </summary>
		public void Remove(C1SplitterPanel panel)
		{
			if (!_panels.Remove(panel))
			{
				return;
			}
			BeginUpdate();
			try
			{
				if (panel.Parent == _owner)
				{
					_owner.Controls.Remove(panel);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		public void Clear()
		{
			BeginUpdate();
			try
			{
				foreach (C1SplitterPanel panel in _panels.ToArray())
				{
					Remove(panel);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Holds the layout back until the matching <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			_updating++;
		}

		public void EndUpdate()
		{
			if (_updating > 0 && --_updating == 0)
			{
				_owner.RequestLayout();
			}
		}

		public IEnumerator<C1SplitterPanel> GetEnumerator()
		{
			return _panels.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// A panel that became a child through Controls is appended.
		/// </summary>
		internal void Attach(C1SplitterPanel panel)
		{
			if (!_panels.Contains(panel))
			{
				_panels.Add(panel);
				_owner.RequestLayout();
			}
		}

		/// <summary>
		/// A panel that left Controls leaves the collection.
		/// </summary>
		internal void Detach(C1SplitterPanel panel)
		{
			if (_panels.Remove(panel))
			{
				_owner.RequestLayout();
			}
		}
	}

	/// <summary>
	/// A panel of a <see cref="C1SplitContainer"/>; its dock side, size ratio and minimum height decide
	/// where the container puts it.
	/// </summary>
	public class C1SplitterPanel : Panel
	{
		private int _minHeight;
		private PanelDockStyle _dock = PanelDockStyle.Left;
		private double _sizeRatio;
		private bool _shown = true;

		/// <summary>
		/// The least height of a panel docked Top or Bottom.
		/// </summary>
		[DefaultValue(0)]
		public int MinHeight
		{
			get { return _minHeight; }
			set
			{
				if (_minHeight != value)
				{
					_minHeight = value;
					SplitContainer?.RequestLayout();
				}
			}
		}

		/// <summary>
		/// The side of the remaining space the panel docks to.
		/// </summary>
		[DefaultValue(PanelDockStyle.Left)]
		public new PanelDockStyle Dock
		{
			get { return _dock; }
			set
			{
				if (_dock != value)
				{
					_dock = value;
					SplitContainer?.RequestLayout();
				}
			}
		}

		/// <summary>
		/// The percentage of the remaining width or height the panel takes; 0 means an equal share.
		/// </summary>
		[DefaultValue(0.0)]
		public double SizeRatio
		{
			get { return _sizeRatio; }
			set
			{
				if (!_sizeRatio.Equals(value))
				{
					_sizeRatio = value;
					SplitContainer?.RequestLayout();
				}
			}
		}

		[Browsable(false)]
		public C1SplitContainer SplitContainer
		{
			get { return Parent as C1SplitContainer; }
		}

		/// <summary>
		/// The panel's own visibility, whatever its parent's.
		/// </summary>
		internal bool Shown
		{
			get { return _shown; }
		}

		protected override void SetVisibleCore(bool value)
		{
			base.SetVisibleCore(value);
			if (_shown != value)
			{
				_shown = value;
				SplitContainer?.RequestLayout();
			}
		}
	}
}
