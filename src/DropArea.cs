/*
 * Builds a sandwich from dropped ingredients. A drop counts only when the dragged object has an
 * Ingredient and an active Draggable that is mid-drag and not yet used. Its Layer picks a prefab
 * that is spawned under _masterOfSandwich, and the Draggable is marked empty so it hides itself
 * when its drag ends. The game finishes after as many accepted drops as there are layer prefabs,
 * and ResetGame destroys the built layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Checks is correct ingredient type appeared in the sandwich drop area.
/// </summary>
public class DropArea : MonoBehaviour, IDropHandler
{
    [SerializeField]
    private List<GameObject> _sandwichLayers;

    [SerializeField]
    private RectTransform _masterOfSandwich;

    private readonly List<GameObject> _createdLayers = new List<GameObject>();
    private int _currentLayer;
    private bool _isFinished;
    public event Action OnGameFinished;

    /// <summary>
    /// Adds a sandwich layer for an eligible dropped ingredient.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (!isActiveAndEnabled || _isFinished)
            return;

        GameObject dragged = eventData.pointerDrag;
        if (dragged == null)
            return;

        if (!dragged.TryGetComponent(out Ingredient ingredient)
            || !dragged.TryGetComponent(out Draggable draggable)
            || draggable.isEmpty
            || !draggable.isActiveAndEnabled
            || !draggable.IsDragging)
            return;

        var ingredientLayer = ingredient.Layer;
        if (ingredientLayer < 0 || ingredientLayer >= _sandwichLayers.Count)
        {
            Debug.LogError(
                $"Ingredient '{ingredient.name}' has invalid Layer {ingredientLayer}. " +
                $"Expected an index from 0 to {_sandwichLayers.Count - 1} in _sandwichLayers.",
                ingredient);
            return;
        }

        // The first two layers must be placed in order
        if (_currentLayer < 2 && ingredientLayer != _currentLayer)
            return;

        GameObject layer = Instantiate(
            _sandwichLayers[ingredientLayer],
            _masterOfSandwich,
            false);
        _createdLayers.Add(layer);
        draggable.isEmpty = true;

        _currentLayer++;
        // Counts accepted drops rather than distinct layers.
        if (_currentLayer < _sandwichLayers.Count)
            return;

        _isFinished = true;
        OnGameFinished?.Invoke();
    }

    /// <summary>
    /// Removes the built layers and starts a clean sandwich.
    /// </summary>
    public void ResetGame()
    {
        foreach (GameObject layer in _createdLayers)
        {
            if (layer == null)
                continue;

            // Deactivated first because Destroy waits until the end of the frame.
            layer.SetActive(false);
            Destroy(layer);
        }

        _createdLayers.Clear();
        _currentLayer = 0;
        _isFinished = false;
    }
}
