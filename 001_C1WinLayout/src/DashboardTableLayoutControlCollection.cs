/*
 * Adds controls to a dashboard table layout: panels go straight into the underlying collection,
 * and every other control is placed inside an item container obtained from the owner's layout.
 * When the owner is sited, each add is bracketed by component changing and changed notifications.
 * A wrapped control's first location change snaps it back to a fixed offset inside its container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace C1.Win.Layout
{
	internal class DashboardTableLayoutControlCollection : TableLayoutControlCollection
	{
		internal DashboardTableLayoutControlCollection(DashboardTableLayoutControl owner)
			: base(owner)
		{
		}

		/// <summary>
		/// The cast depends on the constructor, which only accepts a DashboardTableLayoutControl as
		/// owner.
		/// </summary>
		private ILayout Layout
		{
			get { return ((DashboardTableLayoutControl)Owner).OwnerLayout; }
		}

		public override void Add(Control value)
		{
	        var site = Owner.Site;
            // Change notifications are raised only when the owner is sited, which means in the
            // designer; at run time changeService stays null and no notifications are sent.
            var changeService = site != null ? (IComponentChangeService)site.GetService(typeof(IComponentChangeService)) : null;

			// Panels are added as they are; only non-panel controls get a container of their own.
			if (value is Panel)
			{
			    if (changeService != null)
			        changeService.OnComponentChanging(value, null);
                base.Add(value);
			}
			else
			{
			    // A fresh GUID string is passed for each call, so each wrapped control gets its
			    // own container.
			    var container = (Control)Layout.CreateItemContainer(Guid.NewGuid().ToString());
                if (changeService != null)
                    changeService.OnComponentChanging(value, null);
                container.Controls.Add(value);
                // The handler removes itself on the first location change, so the position is
                // forced only once per added control.
                value.LocationChanged += new EventHandler(Value_LocationChanged);

			    // Dock fill is applied only when sited. Otherwise the container only grows to fit
			    // the control plus padding. For example, a 200x100 control with padding 10 on each
			    // side needs 220x120.
			    if (site != null && ControlLayoutHelper.DockFillTypes.Contains(value.GetType()))
			    {
			        value.Dock = DockStyle.Fill;
			    }
			    else
			    {
			        var width = value.Width + container.Padding.Horizontal;
			        var height = value.Height + container.Padding.Vertical;
                    if (container.Width < width) container.Width = width;
                    if (container.Height < height) container.Height = height;
			    }
			}

			// This pairs with the OnComponentChanging call made in either branch above.
			if (changeService != null)
                changeService.OnComponentChanged(value, null, null, null);
		}

        /// <summary>
        /// Detaches first and then moves the control to (10, 10) inside its container.
        /// </summary>
        void Value_LocationChanged(object sender, EventArgs e)
        {
            (sender as Control).LocationChanged -= new EventHandler(Value_LocationChanged);
            (sender as Control).Location = new Point(10, 10);
        }
	}
}
