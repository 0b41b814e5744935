/*
 * Compiles an indented text script into per-object scripts for the ScreenObjects under a given
 * ScreenMaster. Command and condition keywords are discovered by reflection from types carrying
 * CommandCompilerData attributes. Compilation first builds a tree of lines from their leading
 * tabs, then walks it recursively, with the fields currentObject and currentContext holding the
 * screen object and the container (CodeClass, event, command list or switch) that new entries
 * attach to. Each nested compile step swaps these fields and restores them afterwards. Work that
 * needs the whole script compiled first is queued with AddPostCompileTask and run once all lines
 * are done.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;
namespace GameCommands
{

    /// <summary>
    /// Holds the keyword registry and the compile state, so one instance runs one compilation at a
    /// time through Compile(string, ScreenMaster).
    /// </summary>
    public class Compiler
    {
        /// <summary>
        /// One node of the line tree built by Precompile; children are the lines indented one tab
        /// deeper beneath it.
        /// </summary>
        public class PrecompiledLine
        {
            /// <summary>
            /// Zero-based index into the '\n'-split source, counting blank lines too; -1 marks the
            /// synthetic root.
            /// </summary>
            public int lineIDX;
            public string sourceLine;
            /// <summary>
            /// Tokens from ParseLine; words[0] is the keyword the compiler dispatches on.
            /// </summary>
            public string[] words;
            /// <summary>
            /// Stays null until a child is added, so callers test it for null before iterating.
            /// </summary>
            public List<PrecompiledLine> Content;
            public PrecompiledLine Parent;

            /// <summary>
            /// Used for the root node, which has no text and no words.
            /// </summary>
            public PrecompiledLine()
            {}
            public PrecompiledLine(int id, string line)
            {
                lineIDX = id;
                sourceLine = line;
                words = ParseLine(line);
            }
            /// <summary>
            /// Builds a replacement node with new text but the source's line index and children;
            /// AddContent re-points each child's Parent at the new node, though the source still
            /// lists them.
            /// </summary>
            public PrecompiledLine(string line, PrecompiledLine source) : this(source.lineIDX, line)
            {
                if (source.Content != null)
                    foreach(var i in source.Content)
                        AddContent(i);
            }
            /// <summary>
            /// A quote ends an unquoted word, so a"b" splits into a and "b".
            /// </summary>
            static char[] parseLineDelimiters = { ' ', ',', '\"' };

            public void AddContent(PrecompiledLine line)
            {
                if (Content == null)
                    Content = new List<PrecompiledLine>();
                Content.Add(line);
                line.Parent = this;
            }
            /// <summary>
            /// Splits on spaces and commas, keeping quoted text as one word with its quotes.
            /// Example: Say "hi there", x gives Say, "hi there" and x; Move a,b gives Move, a and
            /// b. Tabs are not separators.
            /// </summary>
            public static string[] ParseLine(string line)
            {
                List<string> wordList = new List<string>();
                int startIndex = 0;
                while (startIndex < line.Length)
                {
                    // Runs of separators produce no empty words, so a,,b yields just a and b.
                    while (startIndex < line.Length && (line[startIndex] == ' ' || line[startIndex] == ','))
                        startIndex++;
                    if (startIndex == line.Length)
                        break;
                    int endIndex;
                    string word;
                    if (line[startIndex] == '"')
                    {
                        // The word spans from the opening quote through endIndex inclusive; -1
                        // means no closing quote was found.
                        endIndex = Utils.EndQuoteIndex(line, startIndex);
                        if (endIndex == -1)
                            throw new Exception("Unmatched \" in line " + line);
                        // Guards against an end index past the string before Substring would
                        // throw.
                        int count = endIndex - startIndex + 1;
                        if (startIndex + count > line.Length)
                            throw new Exception("Unmatched or wrong \" in line " + line);
                        word = line.Substring(startIndex, count);
                        wordList.Add(word);
                        startIndex = endIndex + 1;
                    }
                    else
                    {
                        // An unquoted word runs to the next space, comma or quote, or to the end
                        // of the line.
                        endIndex = line.IndexOfAny(parseLineDelimiters, startIndex);
                        if (endIndex == -1)
                        {
                            wordList.Add(line.Substring(startIndex));
                            break;
                        }
                        wordList.Add(line.Substring(startIndex, endIndex - startIndex));
                        // The delimiter itself is left for the next pass, so a quote found here
                        // starts a quoted word.
                        startIndex = endIndex;
                    }
                }
                return wordList.ToArray();
            }
            
        }
        
        /// <summary>
        /// Snapshot of the compile state at registration time, so PostCompile can restore the same
        /// object and context for the deferred call.
        /// </summary>
        public struct PostCompileTask
        {
            public ScreenObject currentObject;
            public object currentContext;
            public object command;
            
            public PostCompileTask(ScreenObject obj, object ctx, object com)
            {
                currentObject = obj;
                currentContext = ctx;
                command = com;
            }
        }
        
        /// <summary>
        /// Updated for each compiled line so commands compiling themselves can read the current
        /// source line.
        /// </summary>
        public int currentLineIndex;
        /// <summary>
        /// Maps a keyword to its attribute instance, with ClassType set to the type carrying it.
        /// </summary>
        protected Dictionary<string, CommandCompilerData> CommandsDictionary = new Dictionary<string, CommandCompilerData>();
        
        private object currentContext;
        private ScreenObject currentObject;
        
        /// <summary>
        /// Registers every attributed type in all assemblies loaded at construction time.
        /// </summary>
        public Compiler()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                CheckAssembly(assembly);
            }
        }
        protected void CheckAssembly(Assembly assembly)
        {
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                // One type may carry several attributes and thus register several keywords.
                object[] attrs = type.GetCustomAttributes(typeof(CommandCompilerData), true);

                if(attrs != null && attrs.Length > 0)
                {
                    foreach(CommandCompilerData inf in attrs)
                    {
                        if (inf != null)
                        {
                            string name = inf.Name;

                            // The first registration of a name wins; later ones are logged and
                            // skipped, so the result depends on assembly and type order.
                            if (CommandsDictionary.ContainsKey(name))
                            {
                                Debug.LogError(name + " is already in the database, but " + type.Name + " uses it as identifier!");
                                continue;
                            }
                            // The attribute object itself is stored, so ClassType is what
                            // Activator later instantiates.
                            inf.ClassType = type;
                            CommandsDictionary.Add(name, inf);
                        }
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Counts leading tabs and strips them from line. Example: two tabs then Move x returns 2
        /// and leaves Move x. The caller must pass a non-empty line, since line[0] is read first.
        /// </summary>
        protected int GetTabCount(ref string line)
        {
            int tabs = 0;
            while (line[tabs] == '\t')
            {
                tabs++;
                // For a line of only tabs, it returns one less than their count and leaves the
                // line unstripped; Trim then empties it and Precompile skips it.
                if(tabs == line.Length) //pouze tabulatory, zadny command!
                    return tabs-1;
            }
            
            if(tabs > 0)
                line = line.Substring(tabs);
            return tabs;
        }
       
        /// <summary>
        /// Builds the line tree: a line one tab deeper than the previous nests under it, and a
        /// shallower line climbs one parent per missing tab. Example: tabs 0,1,2,0 put the second
        /// under the first, the third under the second, and the fourth back on the root.
        /// </summary>
        protected PrecompiledLine Precompile(string source)
        {
            PrecompiledLine root = new PrecompiledLine();
            var curPar = root;
            
            PrecompiledLine last = null;
            // The root's Content is created up front so callers can iterate it even for an empty
            // source.
            root.lineIDX = -1;
            root.Content = new List<PrecompiledLine>();
            
            // Only '\n' splits lines; a trailing '\r' is removed later by Trim.
            string[] lines = source.Split(new char[]{'\n'});
            int level = 0;
            for(int i=0; i<lines.Length; ++i)
            { 
                string line = lines[i];
                
                //nedelat nic s prazdnyma radkama
                if (line.Length == 0)
                    continue;

                //tabulatory a nasleduni instuction o radek pod
                int tabs = GetTabCount(ref line);
                
                // Indentation made of spaces is trimmed away and does not count as nesting.
                line = line.Trim();
                if (line.Length > 0)
                {
                    // last always sits at the current level, so moving one level deeper makes it
                    // the new parent.
                    if (tabs != level)
                    {
                        int levelChange = tabs - level;
                        // Indentation may deepen by only one tab per line; 0 then 2 throws.
                        if (levelChange > 1)
                            throw new Exception("Too many tabs on line " + i + " - " + line);
                        if (levelChange == 1)
                        {
                            if (last == null)
                                throw new Exception("tabs at the start on line " + i);
                            curPar = last;
                            level++;
                        }
                        else
                        {
                            // Each missing tab moves one level up; running past the root, whose
                            // Parent is null, throws.
                            while (levelChange < 0)
                            {
                                levelChange++;
                                level--;
                                curPar = curPar.Parent;
                                if(curPar == null)
                                    throw new Exception("Can't get back on line " + i);
                            }
                        }
                    }
                    
                    // Blank and whitespace-only lines never become nodes and do not change level
                    // or last.
                    last = new PrecompiledLine(i, line);
                    curPar.AddContent(last);
                }
            }
            return root;
        }
        
        /// <summary>
        /// Searches tr itself, then its direct children, then recurses child by child, so at each
        /// level a direct child wins over a deeper match. A name match without a T component does
        /// not stop the search.
        /// </summary>
        public T FindSceneObject<T>(Transform tr, string name) where T : Component
        {
            if(tr.name == name)//believe it or not, sometimes this is not soo trivial in unity
            {
                T result = tr.GetComponent<T>();
                if (result != null)
                    return result;
            }
            foreach(Transform trb in tr)
            {
                if (trb.name != name)
                    continue;
                T co = trb.GetComponent<T>();
                if (co != null)
                    return co;
            }
            foreach(Transform trb in tr)
            {
                var result = FindSceneObject<T>(trb, name);
                if (result != null)
                    return result;
            }
            
            return null;
            
        }
        
        /// <summary>
        /// Resolves a script name to a component in the order self, current object's subtree, main
        /// screen's subtree, then GameObject.Find over the whole scene.
        /// </summary>
        public T FindSceneObject<T>(string name) where T:Component
        {
            // self needs a current object; outside an object definition it yields null.
            if(name == "self")
            {
                if(currentObject == null)
                    return null;
                return currentObject.gameObject.GetComponent<T>();
            }
            
            if(currentObject != null)
            {
                T so = FindSceneObject<T>(currentObject.transform, name);
                if (so != null)
                    return so;
            }
            
            // With no main screen this throws before the global GameObject.Find is tried.
            var mainScr = ScreenMaster.GetCurrentMainScreen();
            if(mainScr == null)
                throw new Exception("Can't find screen master in the current scene!");
            T inScreen = FindSceneObject<T>(mainScr.transform, name);
            if (inScreen != null)
                return inScreen;
            
            //find in global scope
            var gmObject = GameObject.Find(name);
            // The global match is returned even if it lacks T, giving null.
            if (gmObject != null)
                return gmObject.GetComponent<T>();
            
            return null;
        }
        
        /// <summary>
        /// Searches direct children first, then descends only into children that carry no
        /// ScreenObject, so objects nested inside another ScreenObject are not found from here.
        /// </summary>
        protected ScreenObject SearchScreenObjectInHierarchy(Transform tr, string name)
        {
            foreach(Transform trb in tr)
            {
                var possibleResult = trb.GetComponent<ScreenObject>();
                if( (possibleResult != null) && (possibleResult.name == name))
                    return possibleResult;
            }
            
            foreach(Transform trb in tr)
            {
                var possibleResult = trb.GetComponent<ScreenObject>();
                // A child that is itself a ScreenObject is not entered; its sub-objects belong to
                // it.
                if(possibleResult == null)//poku je nalezen screen objekt, tak uz nejede dal, pokud sami sobe nepatri!
                {
                    var result = SearchScreenObjectInHierarchy(trb, name);
                    if( result != null)
                        return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Outside an object definition it searches the main screen's hierarchy; inside one it asks
        /// the current object for a sub-object by name.
        /// </summary>
        protected ScreenObject SearchScreenObject(string name)
        {
            //pokud je kontext objekt, tak najde objekt v hierarchii
            if(currentObject == null)
            {
                var mainScr = ScreenMaster.GetCurrentMainScreen();
                if(mainScr == null)
                    throw new Exception("Can't find screen master in the current scene!");
                return SearchScreenObjectInHierarchy(mainScr.transform, name);
            }
            return currentObject.GetSubObjectByName(name);
        }
        
        /// <summary>
        /// Handles Object, Zoom, Character and NPC lines: finds the named ScreenObject, compiles
        /// the nested lines into a CodeClass with that object as current, and assigns the result to
        /// its CustomScript.
        /// </summary>
        protected bool CompileObject(PrecompiledLine sourceLine)
        {
            if(currentContext is CommandEvent)
                throw new System.Exception("Can't define object inside event, line " + sourceLine.lineIDX);
            
            // Exactly two words are required, e.g. Object Door.
            if(sourceLine.words.Length != 2)
                throw new System.Exception("Object definition requires object type and object id - line " + sourceLine.lineIDX);
            //najde objekt
            ScreenObject surObj = FindSceneObject<ScreenObject>(sourceLine.words[1]);

            if (surObj == null)
                throw new System.Exception("Couldn't find screen object " + sourceLine.words[1] + " in the scene, definition line " + sourceLine.lineIDX);
            
            Type type = surObj.GetType();

            // A type that does not match the keyword only logs a warning; compilation continues.
            switch(sourceLine.words[0])
            {
                case "Object": //klasicky objekt
                    if((type != typeof(AnimatedSprite)) && (type != typeof(HOTrigger))&& (type != typeof(ClueBoardItem)) && (type != typeof(ScreenObject)) && (type != typeof(ZoomTrigger))&& (type != typeof(PickableItem)) && (type != typeof(Transition)) && (surObj as PuzzleBase == null) && (type != typeof(HOScreen)) && (type != typeof(HOItem)))
                        Debug.LogWarning("Object " + surObj.FullName + " is supposed to be normal object, but is "+ surObj.GetType().Name + " - source line " + sourceLine.lineIDX);
                    
                    break;
                case "Zoom":
                    if(type != typeof(ZoomView))
                        Debug.LogWarning("Object " + surObj.FullName + " is supposed to be zoom view object, but is "+ surObj.GetType().Name + " - source line " + sourceLine.lineIDX);
                    break;
                case "Character":
                case "NPC":
                    if(type != typeof(NPC))
                        Debug.LogWarning("Object " + surObj.FullName + " is supposed to be NPC object, but is "+ surObj.GetType().Name + " - source line " + sourceLine.lineIDX);
                    break;
                // Only an unknown keyword is fatal; Compile routes just the four handled keywords
                // here.
                default:
                    throw new System.Exception("Unknown object type on line " + sourceLine.lineIDX);
            }
            
            // Saved and restored so a definition nested inside another object leaves the outer
            // object current afterwards.
            var oldObj = currentObject;
            
            currentObject = surObj;
            var code = CompileSubObject(sourceLine, sourceLine.words[1]);

            currentObject = oldObj;
            if (code == null)
                return false;
            
            // On failure the object keeps the null CustomScript set at the start of
            // Compile(string, ScreenMaster).
            surObj.CustomScript = code;
            return true;
        }
        
        /// <summary>
        /// Makes a fresh CodeClass the context while compiling the children, so events and states
        /// land in it; used for both objects and states. Returns null if any child fails.
        /// </summary>
        protected CodeClass CompileSubObject(PrecompiledLine sourceLine, string name)
        {
            //vytvori kod
            CodeClass codeClass = new CodeClass();
            codeClass.Name = name;
            
            //vytvori contex
            if(currentContext is CommandEvent)
                throw new System.Exception("Can't define object inside event, line " + sourceLine.lineIDX);
            // The previous context is restored on both the failure and the success path.
            var oldContext = currentContext;
            currentContext = codeClass;
            
            //a jede kompilovat content
            if(sourceLine.Content != null)
            {
                foreach(var contentLine in sourceLine.Content)
                {
                    if (!Compile(contentLine))
                    {
                        currentContext = oldContext;
                        return null;
                    }
                }
            }
            
            currentContext = oldContext;
            return codeClass;
        }
        
        /// <summary>
        /// Compiles a line's children into command, which acts as the context meanwhile.
        /// </summary>
        protected bool CompileCodeBlock(GameCommand command, PrecompiledLine sourceLine)
        {
            // An empty block only warns and counts as success, so an event with no body is still
            // registered.
            if (sourceLine.Content == null)
            {
                Debug.LogWarning("No content in code block! Line " + sourceLine.lineIDX + " " + sourceLine.sourceLine);
                return true;
            }
            var oldContext = currentContext;
            currentContext = command;
            foreach(var contentLine in sourceLine.Content)
            {
                if (!Compile(contentLine))
                {
                    currentContext = oldContext;
                    return false;
                }
            }
            currentContext = oldContext;
            return true;
        }

        /// <summary>
        /// Adds a StateSwitch or StringSwitch to the current command list, then compiles each child
        /// line as a branch with the switch as context.
        /// </summary>
        protected bool CompileSwitchList(PrecompiledLine sourceLine)
        {
            var cl = currentContext as CommandList;
            if(cl == null)
                throw new Exception("Cannot add command, no context on line " + sourceLine.lineIDX);

            SwitchList co = new SwitchList();
            switch (sourceLine.words[0])
            {
                // StateSwitch needs a target object; its setup is deferred via a post-compile
                // task, so it runs after the whole script is compiled.
                case "StateSwitch":
                    {
                        var ss = new StateSwitch();

                        if (sourceLine.words.Length < 2)
                            throw new Exception("Cannot add switch list, no state owner nameon line " + sourceLine.lineIDX);
                        ss.Target = FindSceneObject<ScreenObject>(sourceLine.words[1]);

                        if (ss.Target == null)
                            throw new Exception("Can't find object " + sourceLine.words[1] + " on line " + sourceLine.lineIDX);
                        AddPostCompileTask(ss);

                        co.Switch = ss;
                        co.Argument = null;
                    }
                    break;
                // StringSwitch keeps its second word as the value it switches on, for example
                // $par1.
                default:
                    if (sourceLine.words.Length < 2)
                        throw new Exception("Cannot add switch list, no argument on line " + sourceLine.lineIDX);
                    co.Argument = sourceLine.words[1];
                    break;
            }
            // A switch must have at least one branch line.
            if (sourceLine.Content == null)
                throw new Exception("No branches in switch on line " + sourceLine.lineIDX);
            // The switch is added before its branches compile, so it is in the list even if a
            // branch fails.
            cl.AddCommand(co);

            var old = currentContext;
            currentContext = co;
            foreach(var branch in sourceLine.Content)
            {
                if(!Compile(branch))
                {
                    currentContext = old;
                    return false;
                }
                
            }
            currentContext = old;
            return true;
        }

        /// <summary>
        /// Parses a condition such as not HasItem Key: the not prefix is stripped, words become
        /// HasItem and Key, the registered type is created, compiles itself from the words, and is
        /// wrapped in a NotCondition.
        /// </summary>
        protected BoolGameCondition ParseBool(string line)
        {
            bool not = false;
            line = line.Trim();
            // Only lower-case not followed by a space negates; the prefix is checked after
            // trimming.
            if(line.StartsWith("not "))
            {
                not = true;
                line = line.Substring(4);
            }
            string[] words = PrecompiledLine.ParseLine(line);
            var command = words[0];
            CommandCompilerData cCD;
            
            if(!CommandsDictionary.TryGetValue(command, out cCD))
            {
                Debug.LogError(line);
                throw new Exception("Can't parse bool condition keyword " + command + " not found");
            }

            // RequiredParamCount of -1 accepts any count; otherwise the word count after the
            // keyword must match exactly.
            if(cCD.RequiredParamCount > -1)
            {
                if(cCD.RequiredParamCount != words.Length - 1)
                    throw new Exception("Compiler error: wrong param count, " + command + " requires " + cCD.RequiredParamCount);
            }
            
            BoolGameCondition condition;
            condition = (BoolGameCondition)Activator.CreateInstance(cCD.ClassType);
            condition.Compile(this, words);
            if(not)
                return new NotCondition(condition);
            return condition;
            
        }

        /// <summary>
        /// Attaches the else line's children as the Alternative of the Conditional most recently
        /// added to the current list; anything after else on the same line is ignored.
        /// </summary>
        protected bool CompileElse(PrecompiledLine sourceLine)
        {
            var cl = currentContext as CommandList;
            if(cl == null)
                throw new Exception("Cannot add command, no context on line " + sourceLine.lineIDX);
            
            // Else must directly follow its if in the same list; any command in between makes this
            // fail.
            var last = cl.Commands.LastOrDefault() as Conditional;
            if (last == null)
                throw new Exception("Else without if on line " + sourceLine.lineIDX);

            if(last.Alternative != null)
                throw new Exception("Secondary else on if on line " + sourceLine.lineIDX);
            
            
            // Parent links the new list back to the Conditional that owns it.
            last.Alternative = new CommandList();
            last.Alternative.Parent = last;
            
            var old = currentContext;
            currentContext = last.Alternative;
            foreach(var alt in sourceLine.Content)
            {
                if(!Compile(alt))
                {
                    currentContext = old;
                    return false;
                }
            }
            
            currentContext = old;
            return true;
        }
        
        /// <summary>
        /// Builds a Conditional from the text after if and compiles the children into its Main
        /// list.
        /// </summary>
        protected bool CompileIf(PrecompiledLine sourceLine)
        {
            var cl = currentContext as CommandList;
            if(cl == null)
                throw new Exception("Cannot add command, no context on line " + sourceLine.lineIDX);
            
            Conditional co = new Conditional();
            // Substring(2) drops the two letters of if, so if not HasItem Key passes not HasItem
            // Key to ParseBool, which trims it.
            co.Condition = ParseBool(sourceLine.sourceLine.Substring(2));
            if (co.Condition == null)
                throw new Exception("if condition parse failed " + sourceLine.lineIDX);
            
            // Added before the body compiles, so a following else can find it as the last command.
            cl.AddCommand(co);
            
            co.Main = new CommandList();
            co.Main.Parent = co;
            var old = currentContext;
            currentContext = co.Main;
            
            if (sourceLine.Content == null)
                throw new Exception("No content in if on line " + sourceLine.sourceLine + " line " + sourceLine.lineIDX);
            foreach(var line in sourceLine.Content)
            {
                if(!Compile(line))
                {
                    currentContext = old;
                    return false;
                }
            }
            
            currentContext = old;
            return true;
        }
        
        /// <summary>
        /// Walks the event's top-level switches on $par1 and warns for every case key that the
        /// project settings do not list as an inventory item, or as a clue when forItems is false.
        /// It only warns; nothing is rejected.
        /// </summary>
        private void CheckItemEvent(CommandEvent ev, string name, int idx, bool forItems = true)
        {
            foreach(var command in ev.Commands)
            {
                var switchList = command as SwitchList;
                if (switchList == null)
                    continue;

                // Only switches whose argument is literally $par1 are checked; nested switches are
                // not visited.
                if(switchList.Argument != "$par1")
                    continue;

                var stringSwitch = switchList.Switch;
                //pokud se bere jako string, tak prochazi values a kontroluje klice pokud je $par1

                foreach(var pair in stringSwitch.Values)
                {
                    //pokud bere jako par 1 tak kontroluje jestli mi seda hodnota nebo ne
                    string val = pair.Key;
                    // The default branch is a catch-all, not a name to validate.
                    if(val == "default")
                        continue;
                    bool valid = forItems ? TortadexProjectSettings.IsValidInventoryItem(val) : TortadexProjectSettings.IsValidClue(val);
                    if(!valid)
                    {
                        Debug.LogWarning("Invalid " + (forItems ? "item " : "clue ") + val + " in event " + name + " on line " + idx);
                    }                   
                }
            }
        }
        
        /// <summary>
        /// Handles a header line with an indented body. In a CodeClass it becomes a named event; in
        /// a switch it becomes one or more branch labels; in any other context it throws.
        /// </summary>
        protected bool CompileEvent(PrecompiledLine sourceLine)
        {
            if(currentContext == null)
                throw new System.Exception("Can't add state to non existing object on line " + sourceLine.lineIDX);
            
            var cc = currentContext as CodeClass;
            if(cc != null)
            {
                // The first word names the event, and each later word becomes a parameter name
                // mapped to its position from 0; OnItemUse $par1 gives $par1 at index 0.
                var name = sourceLine.words[0];
                var code = new CommandEvent();
                code.Name = sourceLine.words[0];
                for(int i = 1; i < sourceLine.words.Length; ++i)
                {
                    code.ParamNames.Add(sourceLine.words[i], (i-1));
                }

                if (CompileCodeBlock(code, sourceLine))
                {
                    // Item events and OnClue get their switch keys checked against the project's
                    // item or clue lists after compiling.
                    if (name == "OnItemShow" || name == "OnItemUse")
                    {
                        CheckItemEvent(code, name, sourceLine.lineIDX);
                    }
                    else if (name == "OnClue")
                    {
                        CheckItemEvent(code, name, sourceLine.lineIDX, false);
                    }



                    cc.AddEvent(name, code);
                    return true;

                }
                else
                    throw new System.Exception("Event compilation on line " + sourceLine.lineIDX + " failed");
            }
            
            // Inside a switch, the header is a comma-separated label list: a, b adds branches a
            // and b sharing one compiled CommandList.
            var sList = currentContext as SwitchList;
            if(sList != null)
            {
                // It splits the raw source line, not words, so quotes stay part of a label.
                var branches = sourceLine.sourceLine.Split(new char[]{','});

                var cb = new CommandList();
                if (CompileCodeBlock(cb, sourceLine))
                {
                    foreach(string b in branches)
                        sList.AddBranch(b.Trim(), cb);
                }
                else
                    throw new System.Exception("Switch list compilation on line " + sourceLine.lineIDX + " failed");

            }           
            else
                throw new System.Exception("Can't define event inside event, line " + sourceLine.lineIDX);
            return true;
        }
        
        /// <summary>
        /// Creates the registered command for the first word, or a CallEvent when the word is not a
        /// registered keyword, and appends it to the current command list.
        /// </summary>
        protected bool CompileCommand(PrecompiledLine sourceLine)
        {
            CommandList cl = currentContext as CommandList;
            if(cl == null)
            {
                Debug.LogError(sourceLine.sourceLine);
                throw new System.Exception("Cannot add command, no context on line " + sourceLine.lineIDX);
            }
            
            GameCommand command = null;
            CommandCompilerData comInfo;
            
            string commandName = sourceLine.words[0];
            
            // A mistyped keyword is not an error here; it compiles as a call to an event of that
            // name.
            if(CommandsDictionary.TryGetValue(commandName, out comInfo))
            {
                if(comInfo.RequiredParamCount > -1)
                {
                    if(comInfo.RequiredParamCount != sourceLine.words.Length - 1)
                        throw new System.Exception("Compiler error: wrong param count on line " + sourceLine.lineIDX + " " + commandName + " requires " + comInfo.RequiredParamCount);
                }
                command = (GameCommand)Activator.CreateInstance(comInfo.ClassType);
                command.Compile(this, sourceLine.words);
            }
            else
            { 
                // The line index is kept on the call, presumably for error reporting at run time.
                command = new CallEvent();
                command.Compile(this, sourceLine.words);
                (command as CallEvent).codeLine = sourceLine.lineIDX;
            }

            cl.AddCommand(command);

            return true;
        }
        
        /// <summary>
        /// Dispatches one tree node by its first word; nested lines are handled by the called
        /// methods, which call back in here for each child.
        /// </summary>
        protected bool Compile(PrecompiledLine sourceLine)
        {
            if(string.IsNullOrEmpty(sourceLine.sourceLine))//no command, just tabular control...
                return true;
            
            // A commented line is skipped together with its whole indented block.
            if(sourceLine.sourceLine.StartsWith("//"))//komentar!
                return true;
            
            string[] line = sourceLine.words;
            
            // Set before dispatch so commands compiling from this line can read it.
            currentLineIndex = sourceLine.lineIDX;
            
            switch(line[0])
            {
                //new object or current script ends
                case "Object":
                case "Zoom":
                case "Character":
                case "NPC":
                    // A failure result from CompileObject is not passed on; compilation continues
                    // with the next line.
                    CompileObject(sourceLine);
                    break;
                // A state compiles like an object body into its own CodeClass, registered under
                // its name on the enclosing CodeClass, so states can nest inside states.
                case "State":
                    if(currentContext == null)
                        throw new System.Exception("Can't add state to non existing object on line " + sourceLine.lineIDX);
                    
                    if(sourceLine.words.Length < 2)
                        throw new System.Exception("Unnamed state on line " + sourceLine.lineIDX);
                    if(!(currentContext is CodeClass))
                        throw new System.Exception("Can't define state inside event, line " + sourceLine.lineIDX);
                    
                    var code = CompileSubObject(sourceLine, sourceLine.words[1]);
                    if(code != null)
                    {
                        (currentContext as CodeClass).AddState(code.Name, code);
                    }        
                    else
                        throw new System.Exception("State compilation on line " + sourceLine.lineIDX + " failed");      
                    break;
                case "OnState":
                case "OnClick":
                case "OnReset":
                    return CompileEvent(sourceLine);
                // Rewrites the body so the indented item names become branches of StringSwitch
                // $par1 inside an event OnItemUse $par1. Example: OnItemUse with child Key, whose
                // child is Open, becomes OnItemUse $par1, then StringSwitch $par1, then Key, then
                // Open.
                case "OnItemUse":
                {
                    // Anything after OnItemUse on the original line is dropped by this rewrite.
                    var switchList = new PrecompiledLine("StringSwitch $par1", sourceLine);
                    var evLine = new PrecompiledLine(sourceLine.lineIDX, "OnItemUse $par1");
                    evLine.AddContent(switchList);
                    return CompileEvent(evLine);
                }
                case "StringSwitch":
                case "StateSwitch":
                    return CompileSwitchList(sourceLine);
                case "if":
                    return CompileIf(sourceLine);
                case "else":
                    return CompileElse(sourceLine);
               
                default://pokud ma nejake podradky, tak je to assignment interaction contextu
                    // Any other word with an indented body, such as OnClue or a switch branch
                    // label, is treated as an event or branch header; without a body it is a
                    // command.
                    if(sourceLine.Content != null && sourceLine.Content.Count > 0)
                        return CompileEvent(sourceLine);
                    return CompileCommand(sourceLine);
                    
            }
            return true;
        }
        
        /// <summary>
        /// Created anew by each Compile(string, ScreenMaster); AddPostCompileTask must not be
        /// called before that.
        /// </summary>
        private List<PostCompileTask> PostTasks;
        
        /// <summary>
        /// Records obj with the object and context current at this moment for PostCompile to
        /// restore.
        /// </summary>
        public void AddPostCompileTask(object obj)
        {
            PostTasks.Add(new PostCompileTask(currentObject, currentContext, obj));
        }
        
        /// <summary>
        /// Runs the queued tasks in registration order, each with its own saved object and context,
        /// and throws for a queued object that is not ICompilable.
        /// </summary>
        protected bool PostCompile()
        {
            foreach(var pct in PostTasks)
            {
                // The fields are left at the last task's values afterwards; the next
                // Compile(string, ScreenMaster) resets them.
                currentContext = pct.currentContext;
                currentObject = pct.currentObject;
                var comp = pct.command as ICompilable;
                if(comp != null)
                {
                    comp.PostCompile(this, currentObject, currentContext);
                }
                else
                    throw new Exception("Can't perform postprocess task, object is of unknown type");
            }
            return true;
        }

        /// <summary>
        /// Entry point: precompiles the source, clears CustomScript on every ScreenObject owned by
        /// forMaster, compiles the top-level lines, then runs the post-compile tasks. Returns false
        /// on the first line that fails.
        /// </summary>
        public bool Compile(string source, ScreenMaster forMaster)
        {
            // Resetting the queue here keeps tasks from an earlier compilation from running again.
            PostTasks = new List<PostCompileTask>();
            var precomp = Precompile(source);
            // Top-level lines start with no object and no context, so only object definitions
            // succeed there.
            currentObject = null;
            currentContext = null;
            //remove all previous compilations..
            
            var screenObjects = UnityEngine.Object.FindObjectsOfType(typeof(ScreenObject));
            foreach(var i in screenObjects)
            {
                var screenObject = i as ScreenObject;
                // Objects belonging to other screen masters keep their scripts.
                if(screenObject.ScreenMaster != forMaster)
                    continue;
                screenObject.CustomScript = null;
            }
                     
            // Each top-level line is normally an object definition; anything else reaches a
            // handler that throws with no context.
            foreach (var line in precomp.Content)
            {
                if(!Compile(line))
                    return false;
            }
            // Post-compile tasks run only if every top-level line compiled.
            return PostCompile();
        }
    }
}
