using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// A click from the device reaches a save slot's GameSlotButton through the inspector listener of
    /// its Button (a persistent call in the prefab), and no longer once the Button is locked.
    /// </summary>
    public class UiClickTests : TestGame
    {
        private const string Prefab = @"{
  ""$type"": ""GameObject"", ""name"": ""Menu"", ""components"": [{""$type"": ""Canvas""}],
  ""children"": [{""name"": ""Slot"", ""components"": [{""$type"": ""RectTransform""},
    {""$type"": ""GameSlotButton"", ""index"": 2},
    {""$type"": ""Button"", ""m_OnClick"": {""m_PersistentCalls"": [
      {""m_Target"": {""$ref"": ""Slot"", ""$component"": ""GameSlotButton""}, ""m_MethodName"": ""OnSlotClick""}]}}]}]
}";

        public UiClickTests()
        {
            WriteResource("Menu", Prefab);
        }

        [Fact]
        public void ClickOnSlot_RaisesItsIndexUntilTheButtonIsLocked()
        {
            GameObject menu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Menu"));
            menu.name = "Menu";
            int clicked = -1;
            menu.GetComponentInChildren<GameSlotButton>().OnSlotButtonClickEvent += slot => clicked = slot.Index;

            DeviceEvents.Handle("click Menu/Slot");
            Assert.Equal(2, clicked);

            clicked = -1;
            menu.GetComponentInChildren<UnityEngine.UI.Button>().interactable = false;
            DeviceEvents.Handle("click Menu/Slot");
            Assert.Equal(-1, clicked);
            Assert.Contains("  Slot [button, not interactable]", DeviceEvents.Screen());
        }
    }
}
