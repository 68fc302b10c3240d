using Core.DataTypes;
using I2.Loc;
using Modules.Board;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// A tooltip built from a title and a description localization id. The icon is not shown.
    /// </summary>
    public class GenericToolTipInfo : ToolTipInfo
    {
        private readonly string titleId;
        private readonly string descriptionId;

        public GenericToolTipInfo(string titleId, string descriptionId, IconId icon, Transform anchor, EDirection direction, Vector2 offset)
            : base(anchor, direction, offset)
        {
            this.titleId = titleId;
            this.descriptionId = descriptionId;
        }

        public override string Title => LocalizationManager.GetTermTranslation(titleId);
        public override string Description => LocalizationManager.GetTermTranslation(descriptionId);
    }
}
