/*
 * Shows a localized floating text, in a configured style, on the effect's source when performed,
 * then finishes after one frame.
 */
namespace Modules.Effect
{
    using Core.Enum;
    using Core.Interface;
    using Modules.Board;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Add a floating text on source
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class DisplayFloatingTextOnSource : BaseEffect
    {
        /// <summary>
        /// Localization key, resolved through I2 Localization each time the effect runs rather than
        /// stored as display text.
        /// </summary>
        [SerializeField]
        [LocId]
        private string textId;

        [SerializeField]
        private FloatingTextItem.FloatingTextType type;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var source = args.Source;
            // A missing or dead source gets no text, but the coroutine still yields once.
            if (source != null && !source.IsDead())
            {
                source.ShowFloatingText(I2.Loc.ScriptLocalization.Get(this.textId), type);
            }
            yield return null;
        }
    }
}
