// Holds the progress callback type of NWWW's downloads.
public class WWWDisposer
{
	// A download's progress tick: www.downloadedSize of www.dataSize bytes are in.
	public delegate void OnDownload(NWWW www);
}
