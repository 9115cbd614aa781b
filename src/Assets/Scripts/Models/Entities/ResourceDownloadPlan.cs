/*
 * Progress plan for fetching resources. Every resource gets a download task weighted 5 and an
 * install task weighted 1. Complete removes a finished task and raises the counters.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Utils;

  public class ResourceDownloadPlan {
    public long latestVersion;

    public long totalResource;

    public List<ResourceDownloadTask> tasks;

    public long totalWeight;

    public long completedWeight;

    public long completedDownload;

    public long completedInstall;

    public ResourceDownloadPlan(long latestVersion, List<DownloadResource> resources) {
      this.latestVersion = latestVersion;

      this.totalResource = resources.Count;

      this.totalWeight = 0;

      this.completedWeight = 0;

      this.completedDownload = 0;

      this.completedInstall = 0;

      var newTasks = new List<ResourceDownloadTask>();

      // All downloads are queued before any install, so 3 resources yield 6 tasks in that order
      // and a totalWeight of 18.
      foreach (var r in resources) {
        var task = new ResourceDownloadTask(r, ResourceDownloadTask.Kind.Download, 5);
        newTasks.Add(task);

        this.totalWeight += 5;
      }
      foreach (var r in resources) {
        var task = new ResourceDownloadTask(r, ResourceDownloadTask.Kind.Install, 1);
        newTasks.Add(task);

        this.totalWeight += 1;
      }

      this.tasks = newTasks;
    }

    /// <summary>
    /// Adds a fixed 5 or 1 by kind instead of task.weight; once every task is completed,
    /// completedWeight equals totalWeight.
    /// </summary>
    public void Complete(ResourceDownloadTask task) {
      this.tasks.Remove(task);

      switch (task.kind) {
      case ResourceDownloadTask.Kind.Download:
        this.completedWeight += 5;
        ++this.completedDownload;
        break;
      case ResourceDownloadTask.Kind.Install:
        ++this.completedWeight;
        ++this.completedInstall;
        break;
      }
    }
  }
}
