/*
 * Keeps named layers plus two pools of named reactive variables, boolean and float, that
 * transitions are conditioned on. Disposing the manager disposes every layer, which disposes its
 * nodes and their transitions. Variables are created lazily the first time a transition asks for a
 * key, so every trigger built with the same key and type listens to one shared field.
 */
using System.Collections.Generic;
using TrustYourDoctor.Core.Settings;

namespace TrustYourDoctor.Core.ALS
{
    public class ALSManager
    {   
        private Dictionary<string, Layer> baseLayers;
        private Dictionary<string, ReactiveField<bool>> booleanVariables;
        private Dictionary<string, ReactiveField<float>> floatVariables;

        public ALSManager()
        {
            baseLayers = new Dictionary<string, Layer>();
            booleanVariables = new Dictionary<string, ReactiveField<bool>>();
            floatVariables = new Dictionary<string, ReactiveField<float>>();
        }

        public void Dispose()
        {
            foreach (Layer layer in baseLayers.Values)
            {
                layer.Dispose();
            }
            baseLayers = null;
        }

        public bool GetLayer(string layerKey, out Layer layer)
        {
            return baseLayers.TryGetValue(layerKey, out layer);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already used, so a second
        /// AddLayer with the same key fails instead of replacing the existing layer.
        /// </summary>
        public Layer AddLayer(string layerKey)
        {
            Layer layer = new Layer();
            baseLayers.Add(layerKey, layer);
            return layer;
        }

        public bool RemoveLayer(string layerKey)
        {
            if (baseLayers.Remove(layerKey, out Layer layer))
            {
                layer.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the field for the key, creating it with false on first use; GetFloatField
        /// follows the same rule with 0f. Bool and float keys live in separate dictionaries, so one
        /// key can name one variable of each type.
        /// </summary>
        private ReactiveField<bool> GetBoolField(string fieldKey)
        {
            if (booleanVariables.TryGetValue(fieldKey, out ReactiveField<bool> field))
            {
                return field;
            }

            field = new ReactiveField<bool>(false);
            booleanVariables.Add(fieldKey, field);
            return field;
        }

        private ReactiveField<float> GetFloatField(string fieldKey)
        {
            if (floatVariables.TryGetValue(fieldKey, out ReactiveField<float> field))
            {
                return field;
            }

            field = new ReactiveField<float>(0f);
            floatVariables.Add(fieldKey, field);
            return field;
        }

        public BooleanTransition GetBooleanTransition(string variableKey, bool value)
        {
            return new BooleanTransition(GetBoolField(variableKey), value);
        }

        public FloatTransition GetFloatTransition(string variableKey, float value, TransitionEquation equation)
        {
            return new FloatTransition(GetFloatField(variableKey), value, equation);
        }
    }
}
