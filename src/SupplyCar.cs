/*
 * A train car fixed to the Supply type, with no behaviour beyond TrainCar.
 */
using Boomtown;
using UnityEngine;

namespace Boomtown
{
	public class SupplyCar : TrainCar
	{
		public SupplyCar() : base(TrainCar.Type.Supply)
		{
		}
	}
}
