/*
 * Single unit of plan work: the resource, whether it is a download or an install step, and its
 * progress weight.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Utils;

  public class ResourceDownloadTask {
    public enum Kind {
      Download,
      Install,
    }
    
    public DownloadResource resource;

    public Kind kind;

    public long weight;

    public ResourceDownloadTask(DownloadResource resource, ResourceDownloadTask.Kind kind, long weight) {
      this.resource = resource;

      this.kind = kind;

      this.weight = weight;
    }
  }
}
