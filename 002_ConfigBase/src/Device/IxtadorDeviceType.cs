/*
 * Numeric device type codes for two device models.
 */
namespace ConfigBase.Device
{
	public class IxtadorDeviceType
	{
		public const int AudioStarPro2 = 0x4008;
		public const int Pello2 = 0x4007;
	}

}
