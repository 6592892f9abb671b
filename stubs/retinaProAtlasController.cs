// Stand-in for the retina atlas kit: it only keeps the device names the kit would detect, as
// settings. The defaults name the plain phone device.
public static class retinaProAtlasController
{
	public static string realDeviceName = "android720";
	public static string currentDeviceName = "android720";
}
