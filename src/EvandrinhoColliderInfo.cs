using UnityEngine;

/*
 * EvandrinhoColliderInfo, classe de monitoramento das colisões para o Evandrinho
*/
public class EvandrinhoColliderInfo : PlayerColliderInfo
{	
	//quando ativar por aqui
	public override void OnTriggerEnter(Collider collider)
	{
		//se eu nao tenho player controller, retorna
		if(GetPlayerController() == null)
			return;

		// The type check guards the cast below; any other controller kind is ignored.
		if(!(GetPlayerController() is EvandrinhoController))
			return;

		EvandrinhoController c_myController = (EvandrinhoController)GetPlayerController();
		if(c_myController == null)
			return;

		//se eu nao estou ativo, retorna
		if(c_myController.GetPlayerState() == EvandrinhoController.PLAYER_STATE.WITH_ESPIRRO)
			return;

		NormalPlayerColliderInfo normalPlayerCollider = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
		ItemColliderInfo enemyItemCollider = collider.gameObject.GetComponent<ItemColliderInfo>();

        //armazena qual lane o attack cobre
        float minLane = PlayerColliderInfo.C_f_contactLowerLane;
        // Default lane span when the attack has no custom lane, from -11 to 9.
        float maxLane = PlayerColliderInfo.C_f_contactUpperLane;
        // A custom lane replaces both bounds and can make the span narrower than the default.
        if(c_myController.GetLastAttackInfo() != null && c_myController.GetLastAttackInfo().GetAttackConfigurations() != null && c_myController.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
        {
            minLane = c_myController.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
            maxLane = c_myController.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
        }

		//player collider
		if(normalPlayerCollider != null)
		{
			//se nao tenho player controller, retorna
			if(normalPlayerCollider.GetPlayerController() == null)
				return;
			//se nao sou um NormalPlayerController, retorna
			if(!(normalPlayerCollider.GetPlayerController() is NormalPlayerController))
				return;

			NormalPlayerController normalPlayerController = (NormalPlayerController)normalPlayerCollider.GetPlayerController();
			if(normalPlayerController == null)
				return;

			//verifica o tipo do meu collider
			switch(GetColliderType())
			{
			// Only companion HIT colliders against player HIT colliders count; any other pairing
			// does nothing.
			case COLLIDER_TYPE.HIT:
				//verificando se ele eh player
				if((int)normalPlayerCollider.GetColliderType() == (int)COLLIDER_TYPE.HIT)
				{
					//verifica se o player esta vivo e se eh o dono desse player
					if(normalPlayerController.GetPlayerIsOwner())
					{					
						//confirma o hit
						if(normalPlayerController.GenericHitConfirmation(c_myController.GetLastAttackInfo(), c_myController.GetFriendlyFireOn(), c_myController.PlayerIsEnemy(), c_myController.GetGroundReference()))
						{
							// Hit is confirmed only on the client that owns the player, so a hit
							// is applied once across the network.
							c_myController.ConfirmHit(GetCollider(), normalPlayerCollider.GetCollider(), normalPlayerController, true);
							// Damage is credited to the boss, not to the companion.
							normalPlayerController.ReceiveHit(GetCollider(), normalPlayerCollider.GetCollider(), c_myController.GetMyEspirro(), c_myController.GetLastAttackInfo(), c_myController.transform.position);
						}
					}
				}
			break;
			default:
			break;
			}
		}
		//bomb item collider
		else if(enemyItemCollider != null)
		{
			if(GetColliderType() == COLLIDER_TYPE.HIT && enemyItemCollider.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
			{
				if(enemyItemCollider.itemC_container != null)
				{
					//luta de cima para Evandrinho pegar os destroyable bombs
					minLane = (minLane < PlayerColliderInfo.C_f_boxLowerLane) ? minLane : PlayerColliderInfo.C_f_boxLowerLane;
					// The span is widened to at least -11..15 for containers, so a narrow custom
					// lane still reaches them; a wider lane stays.
					maxLane = (maxLane > PlayerColliderInfo.C_f_boxUpperLane) ? maxLane : PlayerColliderInfo.C_f_boxUpperLane;

					//verificando se o container eh do meu HIT
					bool containerIsHit = enemyItemCollider.itemC_container.CheckObjectInLane(c_myController.GetGroundReference(), minLane, maxLane);

					//se nao for do hit
					if(!containerIsHit)
						return;
					
					//ataca o bomb item collider
					tk2dSprite spr_hitSprite = null;
					if(c_myController.GetPlayerAnimation() != null)
						spr_hitSprite = c_myController.GetPlayerAnimation().GetSprite();

					// The last argument is false here; player hits pass true to ConfirmHit for
					// sound but containers pass false.
					enemyItemCollider.itemC_container.ReceiveHit(c_myController.GetGroundReference(), GetCollider(), spr_hitSprite, c_myController.GetLastAttackInfo(), false);

					//confirma o processo para as subclasses
					c_myController.ConfirmHit(GetCollider(), enemyItemCollider.GetCollider(), null, false);
				}
			}
		}
	}
	
	//quando sair por aqui
	public override void OnTriggerExit(Collider collider)
	{
		
	}
}
