/*
 * Some members report the object's speed, identity and action. Others take notifications carrying
 * an ActionProgressObject, a progress rate or a penalty flag, and died listeners are registered
 * per object.
 */
using System;

namespace Selririx.Moefan.Models.Battle
{
	/// <summary>
	/// アクションゲージで行動するオブジェクト
	/// </summary>
	public interface ActionObject
	{
		long Id();

		float GetSpeed();

		bool IsQuick();

		BattleMonsterAction Action();

		ActionObjectType GetActionObjectType();

		void AddOnDiedListener(Action<ActionObject> diedListener);

		void OnRestart(ActionProgressObject obj);

		void OnProgress(ActionProgressObject obj, float progressRate);

		void OnPenaltyChanged(bool penalized);
	}
}
