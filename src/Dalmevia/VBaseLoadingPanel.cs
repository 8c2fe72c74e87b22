/*
 * Shows loading progress for the machine's current trunk state. Each frame it reads that state's
 * progress and eases a slider and a percentage text toward it. Every Open resets both to zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dalmevia {
	public class VBaseLoadingPanel : VPanel {
		protected Slider _progress_bar = null;
		protected Text _progress_text = null;
		protected float _targetRate = 0;
		protected float _currentRate = 0;
		protected DateTime _startDT;

		private VGameState _currentGameState = null;

		/// <summary>
		/// Every loading panel passes 1000 as its VPanel fixDepth.
		/// </summary>
		public VBaseLoadingPanel(string prefabName) : base (prefabName, 1000) {
		}

		public override void DoStart () {
			base.DoStart ();
			this._progress_bar = GetComponentInNode<Slider> ("progress_bar");
			this._progress_text = GetComponentInNode<Text> ("Text");
		}

		//等待加载特定界面
		public override void Open(bool direct = false, params object[] args) {
			base.Open(direct, args);
			this._startDT = DateTime.Now;
			this._targetRate = 0;
			this._currentRate = 0;
			if (this._progress_bar != null) {
				this._progress_bar.value = 0;
			}
			if (this._progress_text != null) {
				this._progress_text.text = "00%";
			}
		}

		public override void DoUpdate() {
			base.DoUpdate();
			this._currentGameState = V.GameMachine<VGameMachine>().trunkState as VGameState;
			if (this._currentGameState != null) {
				// Taking the maximum stops the bar from moving backward when a state reports lower
				// progress than before.
				this._targetRate = Math.Max(this._targetRate, this._currentGameState.progress);
			}

			if (this._currentRate < 1.0f) {
				// Moves 10% of the remaining gap each frame. With a target of 1, the rate goes 0,
				// 0.1, 0.19, 0.271, which shows as 27%. Above 0.999 it snaps to 1, and after that
				// the display is no longer touched.
				this._currentRate = (Mathf.Lerp (this._currentRate, this._targetRate, 0.1f));
				if(this._currentRate > 0.999f) {
					this._currentRate = 1;
				}
				if (this._progress_bar != null) {
					this._progress_bar.value = Mathf.RoundToInt(this._currentRate * 100)/100.0f;
				}
				if (this._progress_text != null) {
					this._progress_text.text = Mathf.RoundToInt(this._currentRate * 100)+"%";
				}
			}
		}
	}
}
