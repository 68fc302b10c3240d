/*
 * Shows an objective's description, its clamped progress and completion marks, and redraws when
 * the model completes or the objective's progress changes. Sub-objectives use the same component:
 * they are instantiated under the layout, and each one subscribes to its own model. Subscriptions
 * are removed on destroy.
 */
using UnityEngine;
using TMPro;

public class ObjectiveItem : MonoBehaviour {
    [SerializeField] GameObject subObjectiveItemPrefab;
    [SerializeField] RectTransform layout;
    [SerializeField] TextMeshProUGUI description;

    [SerializeField] GameObject checkmark;
    [SerializeField] GameObject complete;

    ObjectiveItemModel model;

    public void Init(ObjectiveItemModel model) {
        this.model = model;

        // These subscriptions are the ones that OnDestroy removes.
        model.OnCompleteEvent += OnCompleteEvent;
        model.Objective.OnUpdateProgression += OnProgressionEvent;
        UpdateVisual();
    }

    public void AddSubobjective(ObjectiveItemModel model) {
        GameObject go = Instantiate(subObjectiveItemPrefab);
        var subItem = go.GetComponent<ObjectiveItem>();
        subItem.transform.SetParent(layout.transform);
        subItem.transform.localScale = Vector3.one;
        subItem.transform.localPosition = Vector3.zero;
        subItem.Init(model);
    }

    private void OnProgressionEvent() {
        UpdateVisual();
    }

    private void OnCompleteEvent() {
        UpdateVisual();
    }

    private void UpdateVisual() {
        if (model == null) {
            return;
        }
        description.text = model.Description;
        if (!model.HideProgression()) {
            // Progress is clamped to the maximum; for example, 7 of 5 displays as "(5/5)", with
            // the first number coloured.
            description.text += " (<color=#ffe390>" + Mathf.Min(model.CurrentProgression, model.MaxProgression) + "</color>/" + model.MaxProgression + ")";
        }

        // Completion counts as shown if the model says so or the objective reached a positive
        // maximum, so a maximum of 0 never counts as done through progress alone.
        bool displayCompleted = model.IsComplete || (model.Objective.CurrentProgression >= model.Objective.MaxProgression && model.Objective.MaxProgression > 0);
        checkmark.SetActive(displayCompleted);
        complete.SetActive(displayCompleted);
    }

    private void OnDestroy() {
        if (model != null) {
            model.OnCompleteEvent -= OnCompleteEvent;
            model.Objective.OnUpdateProgression -= OnProgressionEvent;
        }
    }
}
