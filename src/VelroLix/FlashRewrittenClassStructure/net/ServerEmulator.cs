/*
 * Answers commands and script launches locally instead of over the network. A command is answered
 * either by a registered function keyed by the command name or by a stored answer keyed by the
 * name plus its arguments, and the answer is wrapped in a successful ServerCommandEvent. A script
 * launch splits the URL into path and query, merges in extra parameters and invokes the function
 * registered for the path. concat merges another emulator's tables into this one and re-dispatches
 * that emulator's answer events from here.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.geom;
    using FlashSubstitutes.flash.net;
    using FlashSubstitutes.flash.utils;
    using FlashSubstitutes;
    using FlashSubstitutes = global::FlashSubstitutes;
    using locations;
    using locations.data.blockDefinitions;
    using net;
    using System;

    public class ServerEmulator : FlashEventDispatcher
    {
        public const string EventServerEventAnswer = "eventServerEventAnswer";
        public const string EventServerScriptAnswer = "eventServerScriptAnswer";
        /// <summary>
        /// Maps a key of the form "name arg1,arg2" to a two-item array: the answer name and the
        /// answer args.
        /// </summary>
        protected FlashObject pairs;
        /// <summary>
        /// Maps a command name or a script path to the FlashFunction that handles it.
        /// </summary>
        protected FlashObject functions;

        public ServerEmulator()
        {
            this.pairs = new FlashObject();
            this.functions = new FlashObject();
        }

        public void init()
        {
        }

        public ServerCommandEvent getCommandAnswer(string name, FlashArray args)
        {
            ServerCommandEvent answer = null;
            // For command "X" with args [3, 7] the key is "X 3,7", so stored answers match only
            // those exact argument values.
            string key = string.Format("{0} {1}", name, args.join(","));
            FlashArray array = null;
            // A function registered for the name takes precedence over any stored pair.
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(functions[name]))
            {
                FlashSubstitutes.FlashSubstitutes.trace("getCommandAnswer: have function: " + name);
                array = (FlashArray)((FlashFunction)functions[name]).Invoke(args);
            } else if (FlashSubstitutes.FlashSubstitutes.IsTrue(this.pairs[key]))
            {
                array = (FlashArray)this.pairs[key];
                FlashSubstitutes.FlashSubstitutes.trace("getCommandAnswer: have key: " + key);
            }
            // When nothing matches, the result is null, so callers must handle a missing answer.
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(array))
            {
                answer = new ServerCommandEvent(null, (string)array[0]);
                // Status is set to 1 so that IsSuccess is true; the constructor parsed nothing
                // because data was null.
                answer.Status = 1;
                answer.Name = (string)array[0];
                answer.Args = ((FlashArray)array[1]).Slice();
            }
            return answer;
        }

        public void concat(ServerEmulator anotherEmulator)
        {
            // Entries with the same key overwrite this emulator's own entries.
            object[] keys = anotherEmulator.pairs.Keys;
            for (int index = 0; index < keys.Length; index++)
                this.pairs[keys[index]] = anotherEmulator.pairs[keys[index]];
            keys = anotherEmulator.functions.Keys;
            for (int j = 0; j < keys.Length; j++)
                this.functions[keys[j]] = anotherEmulator.functions[keys[j]];
            // Answers that the other emulator dispatches are re-dispatched from this one. Both
            // handlers cast to ServerEmulatorEvent, so any other event type sent under these names
            // throws InvalidCastException.
            anotherEmulator.addEventListener(EventServerEventAnswer, new FlashEventDispatcher.Listener(this.onConcatedEmulatorEventAnswer), false, 0, false);
            anotherEmulator.addEventListener(EventServerScriptAnswer, new FlashEventDispatcher.Listener(this.onConcatedEmulatorScriptAnswer), false, 0, false);
        }

        private void onConcatedEmulatorScriptAnswer(FlashEvent e)
        {
            ServerEmulatorEvent answerEvent = (ServerEmulatorEvent)e;
            this.dispatchEvent(answerEvent);
        }

        private void onConcatedEmulatorEventAnswer(FlashEvent e)
        {
            ServerEmulatorEvent answerEvent = (ServerEmulatorEvent)e;
            this.dispatchEvent(answerEvent);
        }

        public void emulateScriptLaunch(string url, FlashObject @params = null)
        {
            object[] keys;
            FlashSubstitutes.FlashSubstitutes.trace("emulateScriptLaunch " + url);
            // Without '?' strArray has one element and the query string is treated as empty.
            string[] strArray = url.Split(new char[] { '?' });
            string str = strArray[0];
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(GlobalSettings.OuterPlaceForLocal))
            {
                // Splitting and joining on the marker removes every occurrence of
                // GlobalSettings.OuterPlaceForLocal from the path: with the marker "abc/",
                // "abc/x.php" becomes "x.php".
                str = string.Join("", str.Split(new string[] { GlobalSettings.OuterPlaceForLocal }, StringSplitOptions.None));
            }
            // Only the text between the first and second '?' is parsed; anything after a second
            // '?' is dropped.
            FlashURLVariables functionParams = new FlashURLVariables(strArray.Length > 1 ? strArray[1] : "");
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(@params))
            {
                keys = @params.Keys;
                // Extra parameters overwrite query values that have the same name.
                foreach (object key in keys)
                    functionParams[key] = @params[key];
            }
            if (FlashSubstitutes.FlashSubstitutes.IsTrue(functions[str]))
            {
                ((FlashFunction)functions[str]).Invoke(functionParams);
            }
            else
                TMLogger.instance.error("ServerEmulator: emulateScriptLaunch: no script found: " + str);
        }

        public void dispose()
        {
            // After dispose both tables are null, so any further lookup throws
            // NullReferenceException.
            this.pairs = null;
            this.functions = null;
        }
    }
}
