/*
 * Relays event messages delivered by name to this GameObject (click, double click, select, hover,
 * press) to public Action fields that other components subscribe to with +=. Each handler checks
 * for null, so an event with no subscribers is ignored. OnDestroy drops every subscriber, so the
 * button keeps no references to them once it is gone.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD
{
    public class ButtonCallBack : MonoBehaviour
    {
        public delegate void VoidButtonCallBack();

        public delegate void BoolButtonCallBack(bool boolean);

        public Action m_OnClick;
        public Action m_OnDoubleClick;
        public Action<bool> m_OnSelect;
        public Action<bool> m_OnHover;
        public Action<bool> m_OnPress;

        private void OnSelect(bool selected)
        {
            if (m_OnSelect != null)
                m_OnSelect(selected);
        }

        private void OnPress(bool isDown)
        {
            if (m_OnPress != null)
                m_OnPress(isDown);
        }

        private void OnClick()
        {
            if (m_OnClick != null)
                m_OnClick();
        }

        private void OnDoubleClick()
        {
            if (m_OnDoubleClick != null)
                m_OnDoubleClick();
        }

        private void OnHover(bool isOver)
        {
            if (m_OnHover != null)
                m_OnHover(isOver);
        }

        private void OnDestroy()
        {
            m_OnClick = null;
            m_OnDoubleClick = null;
            m_OnSelect = null;
            m_OnHover = null;
            m_OnPress = null;
        }
    }
}
