/*
 * Base for area backgrounds. On Start it hides the children of the image from GetImage, then reads
 * every texture named by LoadResourceTargets for the subclass's id and background type. It passes
 * those textures to OnLoaded keyed by name and shows the children again. Subclasses supply those
 * hooks. LoadTextures is a coroutine that reads one texture per frame and then calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UniLinq;

namespace Selririx.Moefan.Controllers.Background
{
  public abstract class BackgroundController : SelririxMonoBehaviour
  {

    protected abstract long GetId();

    protected abstract AreaResourceManager.BackgroundType GetBackgroundType();

    protected abstract List<string> LoadResourceTargets();

    protected abstract void OnLoaded(Dictionary<string, Texture> resources);

    protected virtual Image GetImage()
    {
      return GetComponentOrAddComponent<Image>();
    }

    void Start()
    {
      Initialize();
    }

    void Initialize()
    {
      // Hiding before the synchronous load and showing afterwards means OnLoaded sets up the
      // layers while they are inactive.
      this.ChangeAllObjects(false);
      this.Load();
      this.Show();
    }

    void Load()
    {     
      var resources = LoadResourceTargets();
      var completed = new Dictionary<string, Texture>(); 
      foreach (var resource in resources)
      {
        var tex = AreaResourceManager.Instance.ReadTexture(this.GetId(), this.GetBackgroundType(), resource);
        // Dictionary.Add throws on a repeated key, so LoadResourceTargets must return distinct
        // names.
        completed.Add(resource, tex);
      }
        
      this.OnLoaded(completed);
    }

    protected IEnumerator LoadTextures(List<string> resources, Dictionary<string, Texture> completed, Action onResourceLoaded)
    {
      foreach (var resource in resources)
      {
        var tex = AreaResourceManager.Instance.ReadTexture(this.GetId(), this.GetBackgroundType(), resource);
        completed.Add(resource, tex);
        yield return new WaitForEndOfFrame();
      }
      onResourceLoaded();
    }

    public void Show()
    {
      this.ChangeAllObjects(true);
    }

    protected void SetImageByTexture(Image image, Texture texture)
    {
      // Each call creates its own Material, so changing one image's texture leaves the others
      // alone.
      var material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
      material.mainTexture = texture;
      image.material = material;
    }

    private void ChangeAllObjects(bool active)
    {
      var image = GetImage();
      // Only the direct children of the image's GameObject are toggled; the image itself stays
      // active.
      foreach (Transform n in image.gameObject.transform)
      {
        if (image.gameObject == n.gameObject) continue;
        n.gameObject.SetActive(active);
      }
    }
  }

}
