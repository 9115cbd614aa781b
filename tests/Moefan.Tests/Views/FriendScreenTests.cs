/*
 * Signs a user up, clears that user's tutorial on the server and adds a petition from a second
 * user, so the restart logs straight into Home and receives it. The test then approves the
 * petition from the Friend screen's received tab. Finally it checks that the server turned it into
 * a friendship and that the screen announced it.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Moefan.Player;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The Friend screen as a person plays it: a received petition approved from its tab.</summary>
	public class FriendScreenTests : PlayerTests
	{
		[Fact]
		public void AReceivedPetitionApprovedFromItsTabMakesAFriend()
		{
			var state = TestServer.Host.State;
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 1");
			Run("type nickname Kai", "press agreementToggle", "press OK", "wait 30");
			var me = state.Users.Values.Single(u => u.nickname == "Kai");
			me.tutorialStatus = "Clear";
			var other = state.CreateUser("Nao");
			lock (state) {
				// Added under a lock on the state, since the server may be handling requests at
				// the same moment.
				state.Petitions.Add(new Relation { id = state.NextId(), petitionedTime = State.Format(DateTime.Now), fromUserId = other.id, toUserId = me.id });
			}
			// the next start logs in and takes the received petitions
			EngineHost.Reset();
			Host.Start(null);
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 30");
			Assert.Equal("Home", Application.loadedLevelName);

			Run("scene Friend", "wait 5", "call FriendUIController.ChangeTab ReceivedPetitionList", "wait 1");
			Assert.Contains("receivedPetitionListPanel/cellContent/cellPrefab(Clone)/nameText: Nao", Run("texts"));
			Run("press approveButton", "wait 1", "press Yes", "wait 5");

			Assert.Contains(state.Friends, f => f.fromUserId == other.id && f.toUserId == me.id);
			// Approving removes the petition as well as adding the friend.
			Assert.DoesNotContain(state.Petitions, p => p.toUserId == me.id);
			Assert.Contains("Naoさんとフレンドになりました", Run("texts"));
		}
	}
}
