/*
 * Drives MotionDetector in a scene: it starts the movie and audio, loads the segments from JSON,
 * then on each LateUpdate compares motion at the audio clock's time and shuts detection down on
 * destroy.
 */
using UnityEngine;
public class MotionDirectorTest : MonoBehaviour {

    public MotionDetector director;

    public Renderer cam, video, recodeView, camBin;
    public MovieTexture movie;

    public AudioSource audio;

    public TextAsset recod;
    public TextAsset segments;

	void Start () {
        director.Init(0, cam.material, 4f / 3f, recodeView.material, camBin.material);

        video.material.mainTexture = movie;
        movie.Play();
        audio.Play();
        MotionSegment[] loadedSegments = MotionSegment.LoadFromJSON(segments.text);
        director.StartDetect(recod.bytes, loadedSegments);

    }

    void LateUpdate()
    {
        // The audio time keeps key frames in step with playback.
        director.UpdateMotion(audio.time, Time.smoothDeltaTime);
    }

    void OnDestroy()
    {
        director.EndDetect();
        director.Fini();
    }
}
