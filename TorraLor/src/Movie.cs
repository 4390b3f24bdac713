/*
 * Drives a movement comparison between a playing movie and a reference recording, stepped from
 * Update against an accumulated play clock. In Record mode the movie's own frames go through the
 * native Camera and become a 40x30 movement shadow. A key bitmap is appended once per key interval
 * and saved when the movie ends. CheckRecord does the same while showing the saved key beside each
 * new one. UseRecord instead compares live frames from the last camera with the recorded key for
 * the current interval, keeping the best-matching frame's statistics, which the Score text shows
 * when the next key loads. Start must run first, since it creates the textures, bitmaps and arrays
 * the jobs use; OnApplicationQuit releases them.
 */
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using NativeCamera;
using Camera = NativeCamera.Camera;

public class Movie : MonoBehaviour {
	public enum JobType {
		Record,
		CheckRecord,
		UseRecord,
	}

	/// <summary>
	/// Grid for every key and comparison bitmap; 40x30 gives 1200 cells, the base of every
	/// percentage in useRecordJob.
	/// </summary>
	Size imageSize = new Size(40, 30);
	string recordFile = "record";

	/// <summary>
	/// Starts at 100, so the first score update shows full wrong movement before any frame has been
	/// compared.
	/// </summary>
	float wrongMovement = 100;

	public int shadowThick = 2;
	public int shadowBlur = 8;
	public int shadowLevel = 4;
	public MovieTexture movieTexture;
	AudioSource audioSource;

	/// <summary>
	/// fps paces movement updates and keyFps paces key bitmaps, both per second of play time, so
	/// with keyFps 1 a key is taken each second.
	/// </summary>
	public int fps = 50;
	public int keyFps = 1;
	public bool loop;

	public JobType jobType = JobType.CheckRecord;

	int cameraIndex;

	Size cameraSize = new Size(640, 480);

	Texture2D movementTexture, keyTexture, cameraTexture, key2Texture, rightTexture, wrongTexture, diffTexture;
	BitMat rightBM, wrongBM, diffBM, cameraBM, tmpRightBM, tmpWrongBM, tmpAllBM, tmpDiffBM;

	ImageArray imageArr, loadedImageArr;

	/// <summary>
	/// Seconds of play accumulated by Update; pos0 is the play time where job timing starts, index
	/// counts movement updates and keyIndex counts keys.
	/// </summary>
	public float playTime;
	public int index, keyIndex;
	public float pos0;

	int countVideo;

	float videoMovement, cameraMovement, rightMovement, similar, similarH, similarV, similarW;

	Border videoBorder;

	BitMat bm;

	/// <summary>
	/// Set to 1 once play time reaches the movie's duration; Update then only advances the clock.
	/// </summary>
	int finish;

	/// <summary>
	/// Same as the overload below, then tints the object's new material with the given color.
	/// </summary>
	Texture2D createTexture(Size size, string name, Shader shader, Color color) {
		Texture2D texture2D = createTexture(size, name, shader);
		GameObject.Find(name).GetComponent<Renderer>().material.color = color;
		return texture2D;
	}

	/// <summary>
	/// Creates a linear-space ARGB texture without mipmaps and gives the named scene object a new
	/// material with the shared shader showing it.
	/// </summary>
	Texture2D createTexture(Size size, string name, Shader shader) {
		Texture2D texture2D = new Texture2D(size.w, size.h, TextureFormat.ARGB32, false, true);
		Material material = new Material(shader);
		material.SetTexture(0, texture2D);
		GameObject.Find(name).GetComponent<Renderer>().material = material;
		return texture2D;
	}

	void Start () {
		// The Video object's shader is reused for every texture plane created below.
		Material movieMaterial =  GameObject.Find("Video").GetComponent<Renderer>().material;
		Shader sd = movieMaterial.shader;
		movieMaterial.mainTexture = movieTexture;
		GetComponent<AudioSource>().clip = movieTexture.audioClip;
		movementTexture = createTexture(imageSize, "Movement", sd);
		keyTexture = createTexture(imageSize, "Key", sd);
		key2Texture = createTexture(imageSize, "Key2", sd);
		rightTexture = createTexture(imageSize, "Right", sd, new Color(1,1,0,1));
		wrongTexture = createTexture(imageSize, "Wrong", sd, new Color(1,0,0,1));
		diffTexture = createTexture(imageSize, "Diff", sd, new Color(1,0,0,1));
		switch (jobType) {
		case JobType.Record:
		case JobType.CheckRecord:
			// The record modes read the movie itself through the camera interface, so the recorded
			// shadows come from the movie's frames.
			Camera.openWebcamTexture(movieTexture, new Size(movieTexture.width, movieTexture.height));
			Camera.innersize = new Size(320, 240);
			imageArr = new ImageArray(imageSize, keyFps);
			if (jobType == JobType.CheckRecord) {
				loadedImageArr = new ImageArray(recordFile);
			}
			break;
		case JobType.UseRecord:
			// Uses the last listed camera and keeps the size it actually opened with, which
			// OnApplicationPause reuses when reopening.
			cameraIndex = Camera.count -1;
			Camera.open(cameraIndex, cameraSize, true);
			cameraSize = Camera.size;
			Camera.innersize = new Size(320, 240);
			cameraTexture = createTexture(Camera.size, "WebCamera", sd);
			rightBM = new BitMat(imageSize); wrongBM = new BitMat(imageSize); diffBM = new BitMat(imageSize);
			cameraBM = new BitMat(imageSize);
			tmpRightBM = new BitMat(imageSize); tmpWrongBM = new BitMat(imageSize); tmpAllBM = new BitMat(imageSize); tmpDiffBM = new BitMat(imageSize);
			loadedImageArr = new ImageArray(recordFile);
			Debug.Log(loadedImageArr.len + "    " + loadedImageArr.fps + "    " + loadedImageArr.w + "    " + loadedImageArr.h);
			break;
		default:
			break;
		}

		// Looping is off so play time can reach the duration and end the job in Update.
		movieTexture.loop = false;
		movieTexture.Play();
		audioSource = GetComponent<AudioSource>();
		if (audioSource.clip != null) {
			audioSource.Play();
		}
		playTime = 0;
	}


	/// <summary>
	/// Returns true only on the call that stores a new key. Each threshold crossing advances its
	/// counter by one, so at fps 50 movement updates fall at 0.02s, 0.04s and so on after pos0; if
	/// calls come slower, index lags and catches up one step per call.
	/// </summary>
	bool recordJob() {
		// The first call fixes the start of the timeline, while both counters are still zero.
		if (index == 0 && pos0 == 0) {
			pos0 = playTime;
		}
		if (playTime - pos0 > (index + 1) * 1.0 / fps) {
			Camera.setShakeTexture(movieTexture);
			Camera.updateShadow(movementTexture, shadowThick, shadowBlur, shadowLevel);
			index++;
		}
		if (playTime - pos0 > (keyIndex + 1) * 1.0 / keyFps) {
			imageArr.addImage(movementTexture);

			// Shows the key just added on the Key plane.
			Camera.arrayBit1ToTexture(keyTexture.GetNativeTexturePtr(), imageSize, imageArr.getImage(keyIndex));

			Debug.Log(playTime + "  =========   " + keyIndex);

			keyIndex++;

			return true;
		}
		return false;
	}

	void checkRecordJob() {
		if (recordJob()) {
			// keyIndex was already advanced by recordJob, so keyIndex - 1 is the recorded key
			// matching the one just captured.
			Camera.arrayBit1ToTexture(key2Texture.GetNativeTexturePtr(), imageSize, loadedImageArr.getImage(keyIndex - 1));
		}
	}

	void useRecordJob() {
		int size = imageSize.w * imageSize.h;
		// Percentage worth of one cell: 100 / 1200, about 0.083.
		float oneP = 100.0f / size;

		if (keyIndex == 0 && pos0 == 0) {
			pos0 = playTime;
		}

		// At each key boundary the best match from the past interval is drawn, then the statistics
		// reset for the new key.
		if (playTime - pos0 > (keyIndex+1) * 1.0 / keyFps) {
			bm = loadedImageArr.getBitMat(keyIndex);
			bm.writeTexture(keyTexture);
			videoBorder = bm.border();
			videoBorder.draw(keyTexture, new Color(1, 0, 0, 1));

			rightBM.writeTexture(rightTexture);
			wrongBM.writeTexture(wrongTexture);
			diffBM.writeTexture(diffTexture);

			// The score reports values gathered during the interval that just ended, before they
			// are reset below.
			GameObject.Find("Score").GetComponent<Text>().text = string.Format("视频动作: {0:0.00}% \t摄像头动作: {1:0.00}% \n正确动作: {2:0.00}%, \t错误动作: {3:0.00}%, \t相似性:{4:0.00}% \n水平相似性: {5:0.00}%, \t垂直相似性: {6:0.00}%, \t宽度相似性：{7:0.00}% \n", videoMovement, cameraMovement, rightMovement, wrongMovement, similar, similarH, similarV, similarW);

			keyIndex += 1;
			countVideo = bm.count();

			videoBorder = bm.border();
			videoMovement = countVideo * oneP;
			cameraMovement = 0;
			rightMovement = 0;
			// Reset values mean no match yet: right 0, wrong 100, similar 0, so any later frame
			// with positive similarity replaces them.
			wrongMovement = 100;
			similar = 0;
		}

		if (Camera.newFrame) {
			Camera.update(cameraTexture);
			// Movement updates keep the fps pace even when the camera delivers frames faster; in
			// between, cameraBM rereads the same shadow.
			if (playTime - pos0 > (index + 1) * 1.0 / fps) {
				Camera.processShakeData();
				Camera.updateShadow(movementTexture, shadowThick, shadowBlur, shadowLevel);
				index++;
			}

			cameraBM.loadTexture(movementTexture, 16);
			cameraBM.writeTexture(key2Texture);
			int countCamera = cameraBM.count();
			Border cameraBorder = cameraBM.border();
			cameraBorder.draw(key2Texture, new Color(1, 0, 0, 1));

			// Borders are compared only when both bitmaps together cover more than 10% of the grid
			// (over 120 cells) and both borders are valid. Example: a top difference of 3 rows is
			// 3 * 100 / 30 = 10%, giving similarV 90.
			if (countVideo + countCamera > size * 0.1 && bm != null && cameraBorder.isValid() && videoBorder.isValid()) {
				Border diffBorder = Border.absDiff(cameraBorder, videoBorder);

				float topDiff = diffBorder.top * 100.0f / imageSize.h;
				float leftDiff = diffBorder.left * 100.0f / imageSize.w;
				float rightDiff = diffBorder.right * 100.0f / imageSize.w;
				float widthDiff = Border.absDiffWidth(cameraBorder, videoBorder) * 100.0f / imageSize.w;

				similarW = 100 - widthDiff;
				similarH = 100 - (leftDiff + rightDiff) * 0.5f;
				similarV = 100.0f - topDiff;
			} else {
				similarW = 0;
				similarH = 0;
				similarV = 0;
			}

			// Nothing to compare with until the first key loads.
			if (bm == null) {
				return;
			}
			// The temp bitmaps keep the masks: right is cells in both video and camera, wrong is
			// camera cells outside the video, diff is cells set in only one of them.
			int countRight = tmpRightBM.copy(bm).and(cameraBM).count();
			int countWrong = tmpWrongBM.copy(bm).inv().and(cameraBM).count();
			int countAll = tmpAllBM.copy(bm).or(cameraBM).count();
			int countDiff = tmpDiffBM.copy(bm).xor(cameraBM).and(tmpAllBM).count();

			// Right is the share of video cells the camera also covers; with an empty key, a
			// nearly empty camera frame (under 10 cells) counts as fully right.
			float tmpRightMovement = countVideo == 0 ? (countCamera < 10 ? 100 : 0) : countRight * 100.0f / countVideo;
			// Wrong is measured against the cells the video leaves empty; if the video fills the
			// grid no camera cell can be wrong.
			float tmpWrongMovement = countVideo == size ? 0 : countWrong * 100.0f / (size - countVideo);
			// Only vertical and width similarity score the frame.
			float tmpSimilar = (similarV + similarW) / 2;

			// Keeps the frame with the highest similarity in this key interval, copying its masks
			// for display at the next key.
			if (tmpSimilar > similar) {
				similar = tmpSimilar;
				rightMovement = tmpRightMovement;
				wrongMovement = tmpWrongMovement;
				cameraMovement = countCamera * oneP;

				rightBM.copy(tmpRightBM);
				wrongBM.copy(tmpWrongBM);
				diffBM.copy(tmpDiffBM);
			}
		}
	}

	void Update () {
		// Smoothed frame time is accumulated rather than read from the movie, so all job timing
		// follows this clock.
		playTime += Time.smoothDeltaTime;
		if (finish > 0) {
			return;
		}

		switch (jobType) {
		case JobType.Record:
			recordJob();
			break;
		case JobType.CheckRecord:
			checkRecordJob();
			break;
		case JobType.UseRecord:
			useRecordJob();
			break;
		default:
			break;
		}

		// Once play time passes the duration the job stops for good; only Record writes its key
		// array, to the record file name with a .bytes suffix.
		if (playTime >= movieTexture.duration) {
			finish = 1;
			if (jobType == JobType.Record) {
				imageArr.save(recordFile + ".bytes");
				Debug.Log(playTime + "     " + movieTexture.duration + "    " + imageArr.len + "    " + imageArr.fps);
			}
			movieTexture.Stop();
		}
	}

	void OnApplicationPause(bool pause) {
		// Only the native camera is released across pauses, reopened at the size it first opened
		// with.
		if (jobType == JobType.UseRecord) {
			if (pause) {
				Camera.close();
			} else {
				Camera.open(cameraIndex, cameraSize, true);
			}
		}
	}

	void OnApplicationQuit() {
		if (jobType == JobType.UseRecord) {
			Camera.close();
		} else {
			Camera.closeWebcamTexture();
		}

		// Each native buffer is freed once and its field nulled; the null checks skip buffers the
		// current mode never created.
		if (imageArr != null) {
			imageArr.free();
			imageArr = null;
		}
		if (loadedImageArr != null) {
			loadedImageArr.free();
			loadedImageArr = null;
		}
		if (cameraBM != null) {
			cameraBM.free();
			cameraBM = null;
		}
		if (rightBM != null) {
			rightBM.free();
			rightBM = null;
		}
		if (wrongBM != null) {
			wrongBM.free();
			wrongBM = null;
		}
		if (diffBM != null) {
			diffBM.free();
			diffBM = null;
		}
		if (tmpRightBM != null) {
			tmpRightBM.free();
			tmpRightBM = null;
		}
		if (tmpWrongBM != null) {
			tmpWrongBM.free();
			tmpWrongBM = null;
		}
		if (tmpAllBM != null) {
			tmpAllBM.free();
			tmpAllBM = null;
		}
		if (tmpDiffBM != null) {
			tmpDiffBM.free();
			tmpDiffBM = null;
		}
	}
}
