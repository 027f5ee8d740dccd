/*
 * String constants rather than an enum type, each a readable label for one loading stage.
 */
namespace VelroLix
{
	public static class LoadingTimeDiagnoscticsEnum
	{
		public const string MapFilesParsing = "Map files parsing";
		public const string BytesParsing = "Bytes parsing";
		public const string BytesTextureInstantiating = "Bytes texture instantiating";
		public const string LocationBackgroundsInstantiating = "Location backgrounds instantiating";
	}
}
