/*
 * Classifies and simplifies the action blocks that make up a command. IsSimpleCommand and
 * IsTimedCommand only inspect the blocks. SimplifyBlock first checks whether a command has a
 * press-only shape, and only when it does, removes release actions and repeat and break blocks in
 * place. GetEventType sorts a single action into press, release or none, and SimplifyBlock relies
 * on it to decide which actions to drop.
 */
using System;
using System.Collections.Generic;

using BraveRia;
using BraveRia.Schema.SD;
using Action = BraveRia.Schema.SD.Action;

namespace Zalvazo.ProfileControl
{
    public static class CommandOperations
    {
        /// <summary>
        /// Result of GetEventType; None covers hot-key actions and mouse actions whose Page is 1.
        /// </summary>
        public enum EventType
        {
            Press,
            Release,
            None
        }

        /// <summary>
        /// Returns true when every ActionBlock child is a make block. Children that are not blocks
        /// are skipped, so a command with no blocks or no children counts as simple. A null command
        /// throws.
        /// </summary>
        public static bool IsSimpleCommand(CommandAction commandAction)
        {
            if (commandAction == null)
                throw new ArgumentNullException("cmd");

            foreach (Base persistBase in commandAction)
            {
                ActionBlock block = persistBase as ActionBlock;
                if (block != null)
                {
                    if (block.BlockType != ActionBlock.EnumBlockType.BlockMake)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if any action has a Time above zero, or if no action has Save set, so an
        /// empty command returns true. Only actions directly inside each top-level block are
        /// examined.
        /// </summary>
        public static bool IsTimedCommand(CommandAction commandAction)
        {
            bool hasTime = false;
            bool saveState = true;
            foreach (Base persistBase in commandAction)
            {
                ActionBlock block = persistBase as ActionBlock;
                if (block != null)
                {
                    foreach (Base persistBlockChild in block)
                    {
                        Action action = persistBlockChild as Action;
                        if (action != null)
                        {
                            if (action.Save)
                                saveState = false;

                            if (action.Time > 0)
                            {
                                hasTime = true;
                                // Leaves only this block's loop; later blocks are still scanned,
                                // but with hasTime true the result can no longer change.
                                break;
                            }
                        }
                    }
                }
            }
            // Both flags are already computed, so the non-short-circuit OR gives the same result
            // as ||. Example: one action with Save set and Time 0 gives false | false = false.
            return hasTime | saveState;
        }

        /// <summary>
        /// Returns whether the command is simple: every make block lists all its non-release
        /// actions before any release, and every repeat and break block is empty; other block types
        /// are ignored. Only a simple command is changed. Example: a make block of press A, press
        /// B, release B, release A is simple and ends as press A, press B. The sequence press A,
        /// release A, press B is not simple and stays untouched.
        /// </summary>
        public static bool SimplifyBlock(CommandAction commandAction)
        {
            List<Action> savedActions = new List<Action>();

            // add stuff we want to keep
            bool isSimple = true;
            foreach (Base persistBase in commandAction)
            {
                ActionBlock block = persistBase as ActionBlock;
                if (block != null)
                {
                    switch (block.BlockType)
                    {
                        case ActionBlock.EnumBlockType.BlockMake:
                            {
                                bool releaseFound = false;
                                foreach (Base persistChild in block)
                                {
                                    Action action = persistChild as Action;
                                    if (action != null)
                                    {
                                        // Actions of type None are treated like presses here, so a
                                        // None action after a release also makes the command not
                                        // simple.
                                        if (GetEventType(action) == CommandOperations.EventType.Release)
                                        {
                                            releaseFound = true;
                                        }
                                        else
                                        {
                                            // we've already found a release, this makes it complicated.
                                            if (releaseFound)
                                            {
                                                isSimple = false;
                                                // Stops scanning this block only; the outer loop
                                                // still visits later blocks, but isSimple stays
                                                // false.
                                                break;
                                            }
                                            savedActions.Add(action);
                                        }
                                    }
                                }
                            }
                            break;
                        case ActionBlock.EnumBlockType.BlockRepeat:
                            if (block.NChildren > 0)
                                isSimple = false;
                            break;
                        case ActionBlock.EnumBlockType.BlockBreak:
                            if (block.NChildren > 0)
                                isSimple = false;
                            break;
                    }
                }
            }

            // cleanup
            if (isSimple)
            {
                // Walks children from the last index down, as the inner loop does, so if clearing
                // Parent takes a child out of its parent's list, the indexes still to be visited
                // do not shift.
                for (int i = commandAction.NChildren - 1; i >= 0; --i)
                {
                    ActionBlock block = commandAction.GetChild(i) as ActionBlock;
                    if (block != null)
                    {
                        switch (block.BlockType)
                        {
                            case ActionBlock.EnumBlockType.BlockMake:
                                {
                                    for (int j = block.NChildren - 1; j >= 0; --j)
                                    {
                                        Action action = block.GetChild(j) as Action;
                                        if (action != null && GetEventType(action) == CommandOperations.EventType.Release)
                                        {
                                            action.Save = false;
                                            action.Parent = null;
                                        }
                                    }
                                }
                                break;
                            case ActionBlock.EnumBlockType.BlockRepeat:
                                // Repeat and break blocks are empty by this point, since any
                                // children would have made isSimple false.
                                block.Parent = null;
                                block.Save = false;
                                break;
                            case ActionBlock.EnumBlockType.BlockBreak:
                                block.Parent = null;
                                block.Save = false;
                                break;
                        }
                    }
                }
            }

            return isSimple;
        }

        /// <summary>
        /// Mouse actions with Page 1 and all hot-key actions give None. Otherwise a Value of
        /// exactly 1 is a press, and any other value, such as 0 or 2, is a release.
        /// </summary>
        public static EventType GetEventType(BraveRia.Schema.SD.Action action)
        {
            switch (action.DeviceType)
            {
                case BraveRia.Schema.SD.Event.EnumDeviceType.DevMouse:
                    if (action.Page == 1)
                        return CommandOperations.EventType.None;
                    if (action.Value == 1)
                        return CommandOperations.EventType.Press;
                    return CommandOperations.EventType.Release;
                case BraveRia.Schema.SD.Event.EnumDeviceType.DevHotKey:
                    return CommandOperations.EventType.None;
            }

            if (action.Value == 1)
                return CommandOperations.EventType.Press;
            return CommandOperations.EventType.Release;
        }
    }
}
