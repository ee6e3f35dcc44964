/*
 * Plays background music and sound effects from one persistent manager object. SoundManager keeps
 * two looping music sources and sixteen effect sources; PlayBGM alternates between the two music
 * sources so the previous track can fade out in Update, and PlaySE takes the first idle effect
 * source. SEGenerator plays one effect a set time after it is enabled by calling
 * SoundManager.Instance, and SoundVolume holds serializable volume and mute settings with a reset
 * method.
 */
using UnityEngine;

public class SEGenerator : MonoBehaviour
{
	private AudioSource source;
	public SoundManager.SEType seType;

	// 音を鳴らし始めるまでの待ち時間
	public float waitTime;

	private float time;
	private bool isCall;

	// Use this for initialization
	void Start()
	{
		time = 0f;
		isCall = false;
	}

	// Update is called once per frame
	void Update()
	{
		// Adds frame time until waitTime is reached, plays once and then stays idle; OnEnable
		// resets both fields, so each reactivation plays the effect again.
		if (!isCall)
		{
			time += Time.deltaTime;

			if (time >= waitTime)
			{
				SoundManager.Instance.PlaySE(seType, transform.position);
				isCall = true;
			}
		}
	}

	void OnEnable()
	{
		time = 0f;
		isCall = false;
	}
}

[System.Serializable]
public class SoundVolume
{
	public float BGM = 1.0f;
	public float SE = 1.0f;
	public bool Mute = false;
	public void Init() {
		BGM = 1.0f;
		SE  = 1.0f;
		Mute = false;
	}
}

// ---------------------------------
// サウンド管理クラス
// ---------------------------------
public class SoundManager : MonoBehaviour
{
	public enum BGMType
	{
		Menu,
		Game,
	}

	public enum SEType
	{
		MoveCrane,
		CookEnemy,
		Fanfare,
		BossAttack,
		DropEnemy,
		ConfirmButton,
		CancelButton,
		GrabEnemy,
		EnemyRespawns,
		Explosion,
		TimeOver,
		CountdownNormal,
		CountdownFinal,
		ClawDamaged
	}

	//自分自身
	protected static SoundManager instance;

	//サウンドクリップリスト
	public AudioClip[] BGM;
	public AudioClip[] SE;
	
	//２つのBGM切り替え式
	public int bgm_ofs = 0;
	public SoundVolume volume = new SoundVolume();

	//AudioSource配列
	AudioSource[] BGMsources = new AudioSource[2];
	AudioSource[] SEsources = new AudioSource[16];

	public float UP_VOL = 0.05f;
	public float DOWN_VOL = 0.05f;

	//インスタンス
	public static SoundManager Instance
	{
		get 
		{
			// The manager is found lazily on first access; Awake never sets this field, and when
			// none exists a message is logged and null is returned.
			if (instance == null)
			{
				instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
				
				if (instance == null)
				{
					Debug.Log("SoundManager Instance Error");
				}
			}
			return instance;
		}
	}

	// 初期化
	protected void Awake()
	{
        name = "SoundManager";

		//すでにオブジェクトがあったら壊す
		GameObject[] soundManagers = GameObject.FindGameObjectsWithTag(Tags.SoundManager);
		// A later-loaded copy sees two tagged objects and destroys itself, leaving the first one
		// persistent across scenes; Destroy takes effect after this frame, so the copy still gets
		// its sources added below.
		if( soundManagers.Length > 1 ){
			Destroy( gameObject );
		}else{
			//シーンが変わっても破棄しない
			DontDestroyOnLoad( gameObject );
		}

		//AudioSource追加
		for(int i = 0; i < BGMsources.Length; ++i){
			BGMsources[i] = gameObject.AddComponent<AudioSource>();
			BGMsources[i].loop = true;
		}

		for(int i = 0; i < SEsources.Length; ++i){
			SEsources[i] = gameObject.AddComponent<AudioSource>();
		}
	}

    protected void Update()
    {
		//音量が１になるまでやる
		if( BGMsources[bgm_ofs].isPlaying && BGMsources[bgm_ofs^1].volume < 1 ){
			BGMsources[bgm_ofs].volume += UP_VOL;
			if(BGMsources[bgm_ofs^1].volume > 1){
				BGMsources[bgm_ofs^1].volume = 1;
			}
		}

		//音量が０になるまでやる
		if( BGMsources[bgm_ofs^1].isPlaying ){
			// bgm_ofs^1 is the outgoing source (0 becomes 1, 1 becomes 0); it loses DOWN_VOL each
			// frame, so at 0.05 a full-volume track fades over 20 frames before it is stopped and
			// its clip cleared.
			BGMsources[bgm_ofs^1].volume -= DOWN_VOL;

			if( BGMsources[bgm_ofs^1].volume <= 0 ){
				BGMsources[bgm_ofs^1].Stop();
				BGMsources[bgm_ofs^1].clip = null;
			}
		}
    }

    public void PlayBGM(BGMType bgmType, float vol = 0.0f)
    {
        int id = (int)bgmType;

        if (0 > id || BGM.Length <= id)
        {
            return;
        }

        // Flipping first puts the new track on the other source and leaves the old one playing for
        // Update to fade; an out-of-range type returns before this, so the current track keeps
        // playing.
        bgm_ofs ^= 1;

        if (BGMsources[bgm_ofs].isPlaying)
        {
            BGMsources[bgm_ofs].Stop();
        }

        BGMsources[bgm_ofs].clip = BGM[id];
        BGMsources[bgm_ofs].volume = 1;

        //元の速度に設定してから再生
        SetTempo(1f);
        BGMsources[bgm_ofs].Play();
    }

    public void StopBGM()
    {
        foreach (AudioSource s in BGMsources)
        {
            s.Stop();
            s.clip = null;
        }
    }

    public void PlaySE(SEType seType, Vector3 pos, bool playDuringMenu = false)
    {
        int id = (int)seType;
   
		if ( !playDuringMenu && ClawGameManager.Instance_.MenuUp_ ) 
		{
			return;
		}

		bool soundEffectsOn = (bool)ClawSaveManager.GetSaveableType(ClawSaveManager.SaveableType.OptionSoundEffectsOn);
		if ( !soundEffectsOn || 0 > id || SE.Length <= id)
		{
			return;
		}

        // When all sixteen sources are busy the effect is dropped; all sources share this object's
        // transform, so setting the position moves every source at once.
        foreach( AudioSource source in SEsources ){
            if( !source.isPlaying ){
                source.clip = SE[id];
                source.transform.position = pos;
                source.Play();

                break;
            }
        }
    }

    public void SetTempo( float tempo ){
        BGMsources[bgm_ofs].pitch = tempo;
	}

	public void StopSE()
	{
		foreach(AudioSource s in SEsources)
		{
			s.Stop();
			s.clip = null;
		}
	}
}
