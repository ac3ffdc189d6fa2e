/*
 * Keeps a fixed set of child AudioSources as a shared pool, so any script can play a named clip
 * through the static Instance. Awake sets Instance and builds the pool, and Play reuses the first
 * idle source.
 */
using UnityEngine;

public class Sounder : MonoBehaviour {

	public static Sounder Instance;
	AudioSource[] sources;

	public int SourcesCount = 5;

	void Awake () {
		Instance = this;
		Refresh ();
	}

	[ContextMenu("Refresh")]
	public void Refresh(){
		// If the child count already matches SourcesCount, the existing children's sources are
		// reused; otherwise every child is destroyed and new non-looping sources are created.
		if(transform.childCount != SourcesCount){
			for(int i = transform.childCount - 1 ; i >= 0 ; i--)
				DestroyImmediate(transform.GetChild(i).gameObject);
			sources = new AudioSource[SourcesCount];
			for(int i = 0 ; i < SourcesCount ; i++){
				var go = new GameObject("Source" + (i + 1).ToString());
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				sources[i] = go.AddComponent<AudioSource>();
				sources[i].playOnAwake = false;
				sources[i].loop = false;
			}
		}else{
			sources = GetComponentsInChildren<AudioSource>();
		}
	}

	public void Play(string name){
		Play(name, 1f);
	}

	public void Play(string name, float volume){
		// The name must be a key in StaticData.Audio.
		var clip = StaticData.Audio[name];
		foreach(var s in sources){
			if( !s.isPlaying ){
				s.clip = clip;
				s.volume = volume;
				s.Play ();
				return;
			}
		}
		// When every source is busy, a random one is cut off and reused.
		var source = sources[Random.Range(0, SourcesCount)];
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	public bool IsPlaying(string name){
		var clip = StaticData.Audio[name];
		foreach(var s in sources){
			if( s.clip == clip && s.isPlaying ){
				return true;
			}
		}
		return false;
	}

	public void PlayButtonSound(){
		Play("BtnDown");
	}

}
