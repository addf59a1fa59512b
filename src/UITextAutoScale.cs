/*
 * Shrinks a label's text scale so the measured text fits the label width, capped at the scale the
 * label had when first measured. It recomputes in Awake and whenever the label's text, size or
 * visibility changes. UpdateOriginalScale replaces the cap.
 */
using UnityEngine;

public class UITextAutoScale : MonoBehaviour
{

    [SerializeField]
    [HeavyDutyInspector.Comment("If using with UIScaleTextByWidth, put this second.", HeavyDutyInspector.CommentType.None, 0)]
    private dfLabel label;

    private float? m_originalScale = null;

    private UIScaleTextByWidth m_scaleByWidth;

    void Awake()
    {
        // Replaces any label set in the inspector with the dfLabel on this object.
        label = GetComponent<dfLabel>();

        ScaleLabelWidth(label.Width);

        label.TextChanged += new PropertyChangedEventHandler<string>(labelChanged);
        label.SizeChanged += new PropertyChangedEventHandler<Vector2>(labelChanged);
        label.ControlShown += new PropertyChangedEventHandler<bool>(labelChanged);
    }

    void labelChanged(dfControl control, Vector2 value)
    {
        ScaleLabelWidth(label.Width);
    }

    void labelChanged(dfControl control, string value)
    {
        ScaleLabelWidth(label.Width);
    }

    void labelChanged(dfControl control, bool value)
    {
        ScaleLabelWidth(label.Width);
    }

    void ScaleLabelWidth(float maxWidth)
    {
        // The first call fixes the upper bound on the scale.
        if (m_originalScale.HasValue == false)
            m_originalScale = label.TextScale;


        // Measuring at scale 1 gives the text's natural width, plus 10 units of padding. Example:
        // a 200-wide label with text measuring 240 gives 200/250 = 0.8. Text measuring 90 gives
        // 2.0, which is capped at the original scale.
        label.TextScale = 1.0f;

        float _width = label.Font.ObtainRenderer().MeasureString(label.Text).x + 10;

        label.TextScale = Mathf.Min(maxWidth / _width, m_originalScale.Value);
    }

    /// <summary>
    /// The new cap is only applied at the next change-triggered rescale.
    /// </summary>
    public void UpdateOriginalScale(float scale)
    {
        m_originalScale = scale;
    }
}
