/*
 * Singleton that switches a post-process volume component on or off. It finds the component by
 * matching its type name case-insensitively, so "bloom" matches Bloom.
 */
using System;
using System.Linq;
using MiteZa.Core;
using UnityEngine;
using UnityEngine.Rendering;

public class PostProcessObject : Singleton<PostProcessObject>
{
    [SerializeField]
    private Volume postProcessVolume;

    public void ToggleEffect(string effect, bool active)
    {
        Type.GetType(effect);
        VolumeComponent volumeComponent = postProcessVolume.profile.components.FirstOrDefault(c => c.GetType().Name.Equals(effect, StringComparison.OrdinalIgnoreCase));
        
        // The first name match is used; when none matches, only an error is logged.
        if (volumeComponent)
            volumeComponent.active = active;
        else
            Debug.LogError($"VolumeComponent {effect} not found");
    }
}  
