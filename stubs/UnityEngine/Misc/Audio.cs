// Stand-in for Unity's AudioSource and AudioListener: no device; a source plays (isPlaying) until its clip's length has passed in simulated time.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		double endTime;
		bool playing;

		public bool isPlaying
		{
			get { return playing && (loop || Time.clock < endTime) && enabled && gameObject.activeInHierarchy; }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			playing = (object)clip != null;
			endTime = Time.clock + delay + (playing ? clip.length : 0f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
