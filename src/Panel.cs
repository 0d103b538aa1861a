/*
 * Base for popups that animate their first child with DOTween: Show activates the object and
 * scales the child up from zero, Hide scales it down and deactivates the object before calling
 * back.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace FENTEDOR.Game.DDL
{
	public class Panel : MonoBehaviour 
	{
		public virtual void Show(float duringTime, Action endCallback)
		{
			Transform mTransform = transform.GetChild(0);
			// Scale is zeroed before activation so the panel doesn't appear at full size for a
			// frame.
			mTransform.localScale = Vector3.zero;
			gameObject.SetActive(true);
			mTransform.DOScale(1, duringTime).SetEase(Ease.OutBack).OnComplete(()=> {
				// endCallback must be non-null; it is called directly when the tween ends.
				endCallback();
			});
		}

		public virtual void Hide(float duringTime, Action endCallback)
		{
			Transform mTransform = transform.GetChild(0);
			mTransform.DOScale(0, duringTime).SetEase(Ease.InBack).OnComplete(()=> 
			{
				gameObject.SetActive(false);
				endCallback();
			});
		}
	}
}
