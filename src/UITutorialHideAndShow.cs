/*
 * Switches a screen between tutorial and normal layouts. ShowTutorialControls dims and disables
 * one group, hides a second group by zero opacity, shows the tutorial-only controls and hides the
 * buy button. HideTutorialControls undoes each of these steps. It brings the buy button back only
 * when the game has not been purchased.
 */
using UnityEngine;

public class UITutorialHideAndShow : MonoBehaviour
{

    [SerializeField]
    private dfControl m_buyButton;

    [SerializeField]
    private dfControl[] m_controlsToFade;

    [SerializeField]
    private dfControl[] m_controlsToShow;

    [SerializeField]
    private dfControl[] m_controlsToZeroOpacity;

    public void ShowTutorialControls()
    {
        for (int i = 0; i < m_controlsToFade.Length; i++)
        {
            // Dimmed to 0.35 and made non-interactive, so these stay visible but cannot be
            // clicked.
            m_controlsToFade[i].Opacity = 0.35f;
            m_controlsToFade[i].IsInteractive = false;
        }

        for (int i = 0; i < m_controlsToZeroOpacity.Length; i++)
        {
            // Zero opacity makes these invisible without calling Hide, and their interactivity is
            // left unchanged.
            m_controlsToZeroOpacity[i].Opacity = 0.0f;
        }

        for (int i = 0; i < m_controlsToShow.Length; i++)
        {
            m_controlsToShow[i].Show();
        }

        m_buyButton.Hide();
    }

    public void HideTutorialControls()
    {
        for (int i = 0; i < m_controlsToFade.Length; i++)
        {
            m_controlsToFade[i].Opacity = 1.0f;
            m_controlsToFade[i].IsInteractive = true;
        }

        for (int i = 0; i < m_controlsToShow.Length; i++)
        {
            m_controlsToShow[i].Hide();
        }

        for (int i = 0; i < m_controlsToZeroOpacity.Length; i++)
        {
            m_controlsToZeroOpacity[i].Opacity = 1.0f;
        }

        // The buy button returns only for players who have not bought the game.
        if (!DriftGame.Instance.IsGamePurchased()) { m_buyButton.Show(); }
    }
}
