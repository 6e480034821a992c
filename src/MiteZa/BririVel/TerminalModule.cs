/*
 * A game module that puts the terminal on screen. Start creates the single Terminal and Tick
 * toggles visibility with F11. While visible, OnGUI draws the log above a bottom strip that holds
 * a text field and a Run button; the button passes the typed line to Terminal.RunCommand.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace MiteZa.BririVel
{
    public class TerminalModule : GameModule
    {
        private bool isShow = false;
        private string typeCommand = string.Empty;
        
        private Terminal _terminal;
        
        public override void Start()
        {
            base.Start();
            // Terminal's constructor throws if an instance already exists, so only one
            // TerminalModule can start successfully.
            _terminal = new Terminal();
        }

        public override void Tick()
        {
            if (Input.GetKeyDown(KeyCode.F11))
            {
                isShow = !isShow;
            }
        }

        public override void OnGUI()
        {
            if (!isShow)
            {
                return;
            }

            // The log area fills the screen except the bottom 50 pixels, which the input field
            // (screen width minus 120) and the 120-pixel Run button share.
            GUILayout.BeginArea(new Rect(0,0, Screen.width, Screen.height - 50), GUI.skin.box);
            foreach (var message in _terminal.Log.messages)
            {
                GUI.color = message.type switch
                {
                    Message.Type.Log => Color.white,
                    Message.Type.Error => Color.red,
                    Message.Type.Warning => Color.yellow,
                    _ => throw new ArgumentOutOfRangeException()
                };

                GUILayout.Label(message.message, GUI.skin.textField);
                GUI.color = Color.white;
            }
            GUILayout.EndArea();
            
            typeCommand = GUI.TextArea(new Rect(0f, Screen.height - 50f, Screen.width - 120f, 50f), typeCommand);
            if (GUI.Button(new Rect(Screen.width-120f, Screen.height - 50f, 120f, 50f), "Run"))
            {
                RunCommand();
            }
        }

        private void RunCommand()
        {
            Terminal.RunCommand(typeCommand);
        }
    }
}
