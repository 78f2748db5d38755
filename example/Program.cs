using System;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: builds the boot scene, runs the frame loop through the login with the name
    /// given as the first argument (or the suggested one), and prints what the player sees.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            BootScene scene = BootScene.Build();
            EngineLoop.Run(0.1f);
            Console.WriteLine("Language: " + scene.Language.LanguageCode + " (available: " + string.Join(", ", scene.Language.availableLanguages) + ")");
            Console.WriteLine("Screen: " + scene.Describe());
            Console.WriteLine("Suggested name: " + scene.Login.textFieldUsernameMobile.Text);

            if (args.Length > 0)
            {
                scene.Login.textFieldUsernameMobile.Text = args[0];
            }
            Console.WriteLine("Name typed: \"" + scene.Login.textFieldUsernameMobile.Text + "\"; clicking OK");
            scene.Login.buttonOK.DoClick();
            Console.WriteLine("Screen: " + scene.Describe());

            for (int frame = 0; frame < 300 && GameStateManager.Current.Type != GameStateType.MainMenu; frame++)
            {
                EngineLoop.Frame();
            }
            EngineLoop.Run(0.1f);

            Console.WriteLine("Game state: " + GameStateManager.Current.Type);
            Console.WriteLine("Screen: " + scene.Describe());
            UserProfile profile = ServiceManager.OutGameUserProfile;
            if (profile == null)
            {
                Console.WriteLine("Not logged in: the login screen stays.");
                return 1;
            }
            Console.WriteLine("Server answered: user #" + profile.UserId + " \"" + profile.Username + "\", account level " + profile.AccountLevel);
            return 0;
        }
    }
}
