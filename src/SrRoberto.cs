using UnityEngine;

/// <summary>
/// Inspector-edited tuning for the boss; runtime state lives separately in SrRobertoVO so these
/// values stay fixed during a fight.
/// </summary>
[System.Serializable]
public class SrRobertoSetup
{
	#region MOVIMENTO
	[Header("Boss Config Movimentation")]
    public Vector2 v2_walkingSpeed; // Velocidade que o chefe corre.
    public Vector2 v2_inAirSpeed; // Velocidade que o chefe move no ar.

	[Header("Boss Times")]
    public float f_timeToAuthorizeCombo; // Tempo em que o chefe fica parado antes de comecar um combo de socos aleatorios
    public float f_timeToAuthorizeKick; // Tempo com que o chefe comeca seu ataque de chutes.
    public float f_timeToAuthorizeAirKick; // Controle de tempo em que o chefe faz seu ataque no ar
    public float f_timeToAuthorizeBlitz; // Controle de tempo em que o chefe faz seu ataque de investir na tela
	public float f_timeToAuthorizeGlitchCombo; // Controla o tempo em que o chefe faz o comeco de um combo glitchado
	public float f_timeToRecoveryFromJumpKick; // Controle de tempo em que o chefe demora pra levantar depois de fazer o ataque de bico
	public float f_timeToRecoveryFromGlitch; // Controle de tempo que o chefe demora para sair do glitch

    #endregion

    #region  ATACK
	[Header("Boss Config Attack")]
    public int i_minPunchsInCombo; // Combo minimo de ataques de socos que ele pode fazer
	public int i_maxPunchsInCombo; // Combo maximo de ataques de socos que ele pode fazer
	public int i_punchsInGlitch; // Soco que serao feitos em cada Glitch
	public int i_punchsAfterGlitch; // Soco que serao feitos no final de um glitch

	[Header("Boss Damage")]
	public float f_damageFactor; // Porcentagem do dano dado em cada ataque
	public float f_damageFactorOutOfGlitch; // Dano do boss pos glitch
	public float f_damageFactorInExhausted; // Quanto dano o boss sofre quando tah exausto

    #endregion

    #region JUMP
	[Header("Jump")]
    public float f_jumpPower; // Altura do pulo do chefe
    public float f_gravity; // Gravidade do chefe
    #endregion

	[Header("Wave Settings")]
	public WaveConfig waveConfig_Config; // Configuração das Waves baseado nos tempos
}

/// <summary>
/// Mutable per-fight state of the boss; Reset returns every field to zero, false or Vector2.zero.
/// </summary>
public class SrRobertoVO
{
	// Estado do boss
    public int i_playerState; // Variável que controla o estado do chefe.
    public int i_currentAction; // Variável que controla a ação atual do chefe, em conjunto com o playerState.
    public float f_currentLife; // Vida atual do chefe

	// Variáveis do controle de tempo do chefe
    public float f_currentTimeToAuthorizeCombo; // Controle de tempo do jab antes de chamar combo aleatorio
    public float f_currentTimeToAuthorizeAirKick; // Controle de tempo do chefe fazer seu ataque no ar
	public float f_currentTimeToAuthorizeBlitz; // Controle de tempo em que o chefe faz seu ataque de investir na tela
    public float f_currentTimeToAuthorizeKick; // Controle de tempo do jab antes de chamar kick
	public float f_currentTimeToAuthorizeGlitchCombo; // Controle de tempo pra chefe atacar depois de um glitch
	public float f_currentTimeToRecoveryFromJumpKick; // Controle de tempo pra chefe se recuperar depois de um ataque de bico
	public float f_currentTimeToRecoveryFromGlitch; // Controle de tempo pra chefe se recuperar depois de um ataque de glitch
	public float f_currentTimeToRecoveryFromDamage; // Controle de tempo pra chefe se recuperar depois de um ataque

 	// Controles de movimentação
	public bool b_walkBack; // Variável que controla se o chefe andará de ré ou não.
	public bool b_right; // Qual o lado que o chefe está virado
	public bool b_inAir; // Está no ar (pulando) ou não
	public bool b_moveInput; // Input da movimentação do boss
	public Vector2 v2_position; // Posição do chefe
    public Vector2 v2_currentSpeed; // Velocidade do chefe
    public Vector2 v2_groundReference; // Posição de referência do chefe

	// Reseta o boss do ponto de vista Jogador
	public void Reset()
	{
		this.i_playerState = 0; // Variável que controla o estado do chefe.
        this.i_currentAction = 0; // Variável que controla a ação atual do chefe, em conjunto com o playerState.
        this.f_currentLife = 0; // Vida atual do chefe

		// Variáveis do controle de tempo do chefe
        this.f_currentTimeToAuthorizeCombo = 0; // Controle de tempo do jab antes de chamar combo aleatorio
        this.f_currentTimeToAuthorizeAirKick = 0; // Controle de tempo do chefe fazer seu ataque no ar
		this.f_currentTimeToAuthorizeBlitz = 0; // Controle de tempo em que o chefe faz seu ataque de investir na tela
        this.f_currentTimeToAuthorizeKick = 0; // Controle de tempo do jab antes de chamar kick
		this.f_currentTimeToAuthorizeGlitchCombo = 0; // Controle de tempo pra chefe atacar depois de um glitch
		this.f_currentTimeToRecoveryFromJumpKick = 0; // Controle de tempo pra chefe se recuperar depois de um ataque de bico
		this.f_currentTimeToRecoveryFromGlitch = 0; // Controle de tempo pra chefe se recuperar depois de um ataque de glitch
		this.f_currentTimeToRecoveryFromDamage = 0; // Controle de tempo pra chefe se recuperar depois de um ataque

 		// Controles de movimentação
		this.b_walkBack = false; // Variável que controla se o chefe andará de ré ou não.
		this.b_right = false; // Qual o lado que o chefe está virado
		this.b_inAir = false; // Está no ar (pulando) ou não
		this.b_moveInput = false; // Input da movimentação do boss
		this.v2_position = Vector2.zero; // Posição do chefe
        this.v2_currentSpeed = Vector2.zero; // Velocidade do chefe
        this.v2_groundReference = Vector2.zero; // Posição de referência do chefe
	}
};
