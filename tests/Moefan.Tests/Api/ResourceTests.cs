/*
 * Runs the resource download flow end to end. Repair clears what an earlier run saved, and
 * VersionCheck builds a plan with tasks. The plan is registered and read back from storage,
 * ProcessDownload runs it on a MonoBehaviour runner, and MarkFinish records the version. A second
 * VersionCheck must return no tasks, which shows the resources are not downloaded twice.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	public class ResourceTests
	{
		/// <summary>
		/// An empty component, needed only because VersionCheck and ProcessDownload take a
		/// MonoBehaviour to run on.
		/// </summary>
		class Runner : MonoBehaviour
		{
		}

		[Fact]
		public void ResourcesAreDownloadedOnceAndInstalledWhereTheReadersLook()
		{
			var account = AccountTests.NewGame();
			AccountTests.SignUp(account, "Hana");
			var service = new ResourceDownloadService(new ResourceDownloadPlanDao(), new AccountDao(), new DateFinishResultDao());
			var runner = new GameObject("runner").AddComponent<Runner>();
			// what an earlier run saved goes, as the Title's repair button does
			service.Repair(() => { });

			ResourceDownloadPlan plan = null;
			service.VersionCheck(p => plan = p, runner);
			AccountTests.Wait();
			Assert.NotEmpty(plan.tasks);
			service.RegisterNewPlan(plan);
			// The plan is read back through FindPlan, so the download works on the stored copy
			// rather than the object VersionCheck returned.
			plan = service.FindPlan().Get();

			var done = false;
			service.ProcessDownload(() => done = true, (p, t) => { }, () => Assert.Fail("download failed"), plan, runner);
			AccountTests.Wait();
			Assert.True(done);
			// Every task completed: the completed weight must have reached the plan's total
			// weight.
			Assert.Equal(plan.totalWeight, plan.completedWeight);
			service.MarkFinish(plan.latestVersion);

			Assert.True(account.ExistDownloadResource());
			// After MarkFinish no plan stays stored, so the next start has nothing left to resume.
			Assert.False(service.FindPlan().IsDefined());
			Assert.True(ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(
				ResourceDownloadService.DirectoryPath(DownloadResource.Kind.Monster, 1) + "/icon_cmp.png"));

			service.VersionCheck(p => plan = p, runner);
			AccountTests.Wait();
			Assert.Empty(plan.tasks);
		}
	}
}
