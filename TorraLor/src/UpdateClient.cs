using UnityEngine;

// Client update: a course needs a newer client than this one; the new client is fetched from the
// download page {API}/download, opened in the browser.
public class UpdateClient
{
	public static UpdateClient Instance = new UpdateClient();

	public void DownloadNewVersion()
	{
		Application.OpenURL(BrarezaSetting.currApiHost + "/download");
	}
}
