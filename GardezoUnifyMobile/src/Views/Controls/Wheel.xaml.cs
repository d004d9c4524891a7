/*
 * Turns vertical drags into step values for the bound Command: Down resets timer, position and
 * distance, Move accumulates travel and emits a step once 25 ms have passed since the last one,
 * and Up makes a final Move.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Views.Controls
{
    [Preserve (AllMembers=true)]
	public partial class Wheel : ContentView
	{
		public static BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(Wheel));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public Wheel()
		{
			InitializeComponent();
		}

		public void Down(float x, float y)
		{
			m_time = System.DateTime.Now;
			m_position = y;
			m_distance = 0.0d;
		}

		public void Move(float x, float y)
		{
			var now = System.DateTime.Now;
			var time = now.Subtract(m_time).TotalMilliseconds;
			// Moving up reduces y, so upward drags accumulate positive distance.
			m_distance += m_position - y;
			m_position = y;

			if (time >= 25.0d)
			{
				var distancePercent = (m_distance / Height) * 100.0d;
				var speed = distancePercent / time;

				m_distance = 0.0d;
				m_time = now;

				// The step keeps the drag's sign and grows with speed: on a 400-high control, 40
				// up in 25 ms gives 10 percent, speed 0.4, step about 13.3.
				ExecuteCommand(distancePercent * Math.Abs(speed) / 0.3d);
			}
		}

		public void Up(float x, float y)
		{
			Move(x, y);
		}

		private void ExecuteCommand(double step)
		{
			var command = Command;

			if(command != null)
			{
				if(command.CanExecute(step))
				{
					command.Execute(step);
				}
			}
		}

		private System.DateTime m_time;
		private float m_position;
		private double m_distance;
	}
}
