/*
 * An integer box with + and - buttons: each click moves Value by the step, every set is clamped to
 * minimum..maximum, and ValueChanged fires only when the clamped value differs from the stored
 * one.
 */
using System;
using System.Windows.Controls;

namespace GarneVio.Client.WpfForms.SimpleControls
{
	/// <summary>A whole number between a minimum and a maximum, stepped by up and down buttons.</summary>
	public class ButtonSpinner : UserControl
	{
		private readonly TextBox box = new TextBox { MinWidth = 30 };
		private readonly int minimum, maximum, step;
		private int value;

		public event Action<int> ValueChanged;

		public ButtonSpinner(int minimum, int maximum, int step)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.step = step;
			var up = new Button { Content = "+" };
			var down = new Button { Content = "-" };
			up.Click += (s, e) => Value += this.step;
			down.Click += (s, e) => Value -= this.step;
			var panel = new StackPanel { Orientation = Orientation.Horizontal };
			panel.Children.Add(box);
			panel.Children.Add(up);
			panel.Children.Add(down);
			Content = panel;
			// The field starts at 0, so this set raises ValueChanged only when minimum isn't 0,
			// and no handler can be attached yet.
			Value = minimum;
		}

		public bool ReadOnly
		{
			get { return box.IsReadOnly; }
			set { box.IsReadOnly = value; }
		}

		public int Value
		{
			get { return value; }
			set
			{
				// With range 0..10, setting 12 stores 10 and setting -3 stores 0; a + click at 10
				// stays 10 and raises nothing.
				int newValue = Math.Max(minimum, Math.Min(maximum, value));
				bool changed = newValue != this.value;
				this.value = newValue;
				// The text is rewritten even when the value is unchanged.
				box.Text = newValue.ToString();
				if (changed) ValueChanged?.Invoke(newValue);
			}
		}
	}
}
