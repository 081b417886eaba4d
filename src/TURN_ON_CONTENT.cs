/*
 * Runs a two-stage intro timer on the owning client. First the content object is switched on and
 * the other clients are told by RPC to do the same; then, after a second delay, every assigned
 * boss controller gets StartBattle.
 */
using UnityEngine;

public class TURN_ON_CONTENT : MonoBehaviour {

	public PhotonView pv_view;

	public float f_timeToTurnOnContent;
	public GameObject go_content;

	public float f_timeToTurnStartBattle;

    public SrRobertoController boss_srRoberto;
    public HardIzzyController boss_hardizzy;
    public EspirroController boss_espirro;
    public JujurandirController boss_jujurandir;
    public CyberBrunoController boss_cyberBruno;
    public BossController boss_boss;
    public BigBossController boss_bigBoss;
	
	private float f_currentTimeToTurnOnContent;
	private float f_currentTimeToStartBattle;


	// Use this for initialization
	void Start () {
		f_currentTimeToTurnOnContent = f_timeToTurnOnContent;
		f_currentTimeToStartBattle = f_timeToTurnStartBattle;
		
	}
	
	// Update is called once per frame
	void Update () {

		bool b_isMine = true;

		if(pv_view != null)
		{
			b_isMine = pv_view.isMine;
		}

		// Only the owner of the PhotonView, or any instance with no view assigned, runs the
		// timers.
		if(	!b_isMine)
		{
			return;
		}

		// Because of the else, the battle countdown starts only once the content timer has reached
		// zero; a content time of zero or less skips activation and the RPC.
		if(f_currentTimeToTurnOnContent > 0)
		{
			f_currentTimeToTurnOnContent -= Time.deltaTime;
			if(f_currentTimeToTurnOnContent <= 0f)
			{
				f_currentTimeToTurnOnContent = 0;
				
				if(go_content != null)
				{
					go_content.SetActive(true);
				}

				RPCSendTurnOnContent();
			}
		}
		else if(f_currentTimeToStartBattle > 0)
		{
			f_currentTimeToStartBattle -= Time.deltaTime;
			if(f_currentTimeToStartBattle <= 0f)
			{
				f_currentTimeToStartBattle = 0;
				
				if(boss_srRoberto != null)
				{
					boss_srRoberto.StartBattle();
				}

                if(boss_hardizzy != null){
                    boss_hardizzy.StartBattle();
                }

                if(boss_espirro != null){
                    boss_espirro.StartBattle();
                }

                if(boss_jujurandir != null){
                    boss_jujurandir.StartBattle();
                }

                if(boss_cyberBruno != null){
                    boss_cyberBruno.StartBattle();
                }

                if(boss_boss != null){
                    boss_boss.StartBattle();
                }

                if(boss_bigBoss != null){
					boss_bigBoss.StartBattle();
                }
			}
		}
	}

	public void RPCSendTurnOnContent(){
		if(pv_view == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		
		// Others only, since the sender has already activated its own content.
		pv_view.RPC("RPCTurnOnContent", PhotonTargets.Others);
	}

	[PunRPC]
	public void RPCTurnOnContent(){
		// Both timers are zeroed, so if this instance does run Update it skips both stages,
		// including StartBattle.
		f_currentTimeToTurnOnContent = 0;
		f_currentTimeToStartBattle = 0;
		
		if(go_content != null)
		{
			go_content.SetActive(true);
		}
	}
}
