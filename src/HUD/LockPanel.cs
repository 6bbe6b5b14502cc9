/*
 * Shows a content lock's description from ContentLockInfo.GetLockTypeInfo, plus a result label.
 * SetLockDetail resets the result label to "None", and EnableResultInfoLabel shows or hides it by
 * toggling its GameObject.
 */
using Fenrivel.ContentLock;
using System;
using UnityEngine;

namespace Fenrivel.HUD {
    public class LockPanel : MonoBehaviour {
        [SerializeField]
        private UILabel _lockInfoLabel;
        [SerializeField]
        private UILabel _resultInfoLabel;

        public void SetLockDetail(ContentLockInfo lockInfo) {
            _lockInfoLabel.text = lockInfo.GetLockTypeInfo();
            _resultInfoLabel.text = "None";
        }

        public void EnableResultInfoLabel(Boolean enabled) {
            _resultInfoLabel.gameObject.SetActive(enabled);
        }
    }
}
