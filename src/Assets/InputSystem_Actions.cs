// The project's input actions, as Unity generates them from InputSystem_Actions.inputactions (only what the scripts use).
using UnityEngine.InputSystem;

/// <summary>
/// Every action starts disabled; a caller must Enable one before it reports input, and ReadValue
/// gives zero until then.
/// </summary>
public class InputSystem_Actions
{
    // The "Player" action map.
    public PlayerActions Player { get; }

    public InputSystem_Actions()
    {
        Player = new PlayerActions();
    }

    public class PlayerActions
    {
        public InputAction Move { get; }
        public InputAction Look { get; }
        public InputAction Attack { get; }
        public InputAction Interact { get; }
        public InputAction Dodge { get; }
        public InputAction Escape { get; }
        public InputAction ControllerBack { get; }
        public InputAction Map { get; }

        public PlayerActions()
        {
            // Movement: WASD and the arrow keys.
            Move = new InputAction("Move", InputActionType.Value);
            // Two composites feed one Value action and the most actuated drives Move, so WASD and
            // the arrows don't add. Both give length 1 after normalizing, so holding W and Down at
            // once ties, and in the stub here the first composite, WASD, wins with (0, 1).
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow")
                .With("Down", "<Keyboard>/downArrow")
                .With("Left", "<Keyboard>/leftArrow")
                .With("Right", "<Keyboard>/rightArrow");

            // Aiming with a controller.
            Look = new InputAction("Look", InputActionType.Value, "<Gamepad>/rightStick");

            // Buttons.
            Attack = new InputAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
            Interact = new InputAction("Interact", InputActionType.Button, "<Keyboard>/e");
            Dodge = new InputAction("Dodge", InputActionType.Button, "<Keyboard>/space");
            Escape = new InputAction("Escape", InputActionType.Button, "<Keyboard>/escape");
            // The gamepad's east button has its own action, apart from Escape on the keyboard.
            ControllerBack = new InputAction("ControllerBack", InputActionType.Button, "<Gamepad>/buttonEast");
            Map = new InputAction("Map", InputActionType.Button, "<Keyboard>/m");
        }
    }
}
