/*
 * Shows a rarity as a row of images, activating the first Rarity images and deactivating the rest,
 * and can pulse them with a looping fade. Setting Rarity marks a redraw only when the value
 * changes, and the redraw runs only while visible. Setting Visibility to true applies any pending
 * redraw and snaps alpha to 1, while false only snaps alpha to 0 and leaves active states as they
 * are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class RarityMarkController : SelririxMonoBehaviour
    {
    	public List<Image> rarityImages;
    	private int rarity;
    	private bool visibility;
    	private bool needUpdate;

    	public int Rarity
    	{
    		get { return rarity; }
    		set { if (rarity != value) {needUpdate = true;} rarity = value; if (Visibility) {UpdateView();} }
    	}

    	public bool Visibility
    	{
    		get { return visibility; }
    		set { visibility = value; if (visibility) {UpdateView(); Show();} else {Hide();} }
    	}

    	private void Awake()
    	{
    		rarity = 0;
    		visibility = false;
    		ResetView();
    	}

    	public void StartSwitchFadeAnimation()
    	{
    		CrossFadeAlphaForAllImage(1.0f, 0.0f);
    		// Each call starts another loop, and StopSwitchFadeAnimation ends all coroutines on
    		// this component and snaps alpha back to 1.
    		StartCoroutine(FadeAnimation());
    	}

    	public void StopSwitchFadeAnimation()
    	{
    		StopAllCoroutines();
    		CrossFadeAlphaForAllImage(1.0f, 0.0f);
    	}

    	private IEnumerator FadeAnimation()
    	{
    		while (true) {
    			CrossFadeAlphaForAllImage(0.0f, 1.0f);
    			yield return new WaitForSeconds(1.3f);
    			CrossFadeAlphaForAllImage(1.0f, 1.0f);
    			yield return new WaitForSeconds(1.3f);
    		}
    	}

    	private void CrossFadeAlphaForAllImage(float alpha, float seconds)
    	{
    		foreach (var i in this.rarityImages) {
    			i.CrossFadeAlpha(alpha, seconds, true);
    		}
    	}

        private void Hide()
        {
            CrossFadeAlphaForAllImage(0f, 0f);
        }

        private void Show()
        {
            CrossFadeAlphaForAllImage(1f, 0f);
		}
        
        private void UpdateView()
    	{
    		if (!needUpdate) {
    			return;
    		}
    		ResetView();
    		// rarity must not exceed rarityImages.Count, or the indexing throws.
    		for (var i = 0; i < rarity; ++i) {
    			rarityImages[i].gameObject.SetActive(true);
    		}
    		needUpdate = false;
    	}

    	private void ResetView()
    	{
    		rarityImages.ForEach(v => v.gameObject.SetActive(false));
    	}
    }
}
