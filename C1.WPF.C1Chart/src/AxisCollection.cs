using System.Collections.ObjectModel;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents a collection of <see cref="Axis"/> objects in a chart.
	/// </summary>
	public class AxisCollection : Collection<Axis>
	{
		private ChartView _view;
		internal ChartView View
		{
			get { return _view; }
			set { _view = value; }
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="AxisCollection"/> class.
		/// </summary>
		public AxisCollection()
		{
		}

		/// <summary>
		/// Gets the <see cref="Axis"/> with the specified name.
		/// </summary>
		/// <param name="name">The name of <see cref="Axis"/> to get.</param>
		/// <returns>The <see cref="Axis"/> with the specified name.</returns>
		public Axis this[string name] 
		{
			get
			{
				foreach(Axis a in this)
				{
					// Returns the first match when names repeat, and null when no axis has the
					// name.
					if(a.Name == name) return a;
				}
				return null;
			}
		}

		/// <summary>
		/// Inserts an element into the <see cref="AxisCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">index is less than zero.- or -index is greater than Count.</exception>
		protected override void InsertItem(int index, Axis item)
		{
			base.InsertItem(index, item);
			// The view must be set before any insert, otherwise this line throws a
			// NullReferenceException.
			_view.AddAxis(item);
			ChartViewport2D vp = _view.ViewElement as ChartViewport2D;
			if(vp != null)
				vp.AddAxis(item);
			this.RefreshChart();
		}

		/// <summary>
		/// Removes the element at the specified index of the <see cref="AxisCollection"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			// The first two entries are the default axes; removing index 0 or 1 is silently
			// ignored, so Remove on them does nothing.
			if(index < 2)
				return;
			ChartViewport2D vp = _view.ViewElement as ChartViewport2D;
			if(vp != null)
			{
				Axis item = this[index];
				vp.RemoveAxis(item);
			}
			// The axis is read before base.RemoveItem so the view still receives the item that is
			// being removed.
			_view.RemoveAxis(this[index]);
			base.RemoveItem(index);
			this.RefreshChart();
		}

		protected override void ClearItems()
		{
			// Only axes above index 1 are removed, so Clear leaves the two default axes in place.
			while(this.Count > 2)
			{
				this.RemoveItem(this.Count - 1);
			}
		}

		private void RefreshChart()
		{
			// With no chart attached, the change is kept but nothing is redrawn.
			if(_view.Chart != null)
			{
				_view.Chart._invalidate = true;
				_view.Chart.ForceUpdate();
			}
		}
	}
}
