/*
 * A train car fixed to the Passenger type, with no behaviour of its own.
 */
using Boomtown;
using UnityEngine;

namespace Boomtown
{
	public class PassengerCar : TrainCar 
	{
		public PassengerCar() : base(TrainCar.Type.Passenger)
		{
		}
	}
}
