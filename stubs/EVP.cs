// Stand-in for the vehicle physics asset (EVP.VehicleController), which is not rebuilt: it holds the
// car's inputs and moves nothing.
namespace EVP
{
	public class VehicleController : UnityEngine.MonoBehaviour
	{
		public float throttleInput;
		public float steerInput;
		public float brakeInput;
	}
}
