/*
 * Adds a hammer to Part 1 battles that the player clicks, or triggers with the H key, to destroy
 * one of their own cards on the board. Remaining uses are kept in the modded run save, with -1
 * meaning unlimited and 0 meaning broken. Awake binds the config entries, applies every Harmony
 * patch below and registers the appearance behaviour that exempts a card from the hammer. A
 * postfix on the turn manager's game sequence spawns the hammer before each cabin battle, and a
 * postfix on opponent cleanup destroys it afterwards. Uses are reset to the configured count when
 * a run state is initialized and after a Part 1 boss is defeated.
 */
using BepInEx;
using BepInEx.Configuration;
using DiskCardGame;
using HarmonyLib;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Sirenix.Utilities;
using InscryptionAPI.Saves;
using InscryptionAPI.Card;

namespace HammerMod
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class HammerMod : BaseUnityPlugin
    {
        private const string PluginGuid = "talmerel.inscryption.hammermod";
        private const string PluginName = "Hammer mod 2";
        private const string PluginVersion = "5.1.0";

        public static HammerMod mod;

        /// <summary>
        /// Number of uses granted at each reset; -1 is passed through unchanged, and the use checks
        /// treat it as unlimited.
        /// </summary>
        public static ConfigEntry<int> Usages;

        /// <summary>
        /// Stored under the plugin GUID in the modded run save rather than in the config, so the
        /// count travels with the current run.
        /// </summary>
        public static int UsesLeft
        {
            get
            {
                return ModdedSaveManager.RunState.GetValueAsInt(PluginGuid, "UsesLeft");
            }
            set
            {
                ModdedSaveManager.RunState.SetValue(PluginGuid, "UsesLeft", value);
            }
        }

        /// <summary>
        /// Handle from registering HammerImmunity; GetValidTargets checks for that component type,
        /// not for this handle.
        /// </summary>
        public static CardAppearanceBehaviourManager.FullCardAppearanceBehaviour HammerImmunityBehaviour;

        private void Awake()
        {
            mod = this;
            Usages = Config.Bind("Usages per region", "Usages", 3, "Set to -1 to make it infinite.");
            hammerDialogCompleted = Config.Bind("Display the I repaired your hammer text", "Do so?", true, "It will automatically set to false after you defeat the first boss.");
            hideHammerModel = Config.Bind("Hide hammer model", "Do so?", false, "Removes the model of the hammer, just use the 'H' key.");
            Config.Save();
            
            Logger.LogMessage("The usages per region of the hammer is set to " + Usages.Value.ToString() + " !");
            
            var harmony = new Harmony(PluginGuid);
            // Applies the nested patch classes RegenHammer, SaveTheUses, RevealingTheHammer and
            // ClearingTheHammer.
            harmony.PatchAll();
            HammerImmunityBehaviour = CardAppearanceBehaviourManager.Add(PluginGuid, "hammer_immunity", typeof(HammerImmunity));
        }

        public class NonItemHammerBehaviour : MainInputInteractable
        {
            public BoxCollider collider;
            public GameObject renderingHammer;

            /// <summary>
            /// Hides the base Update with new; pressing H takes the same path as clicking the
            /// hammer.
            /// </summary>
            public new void Update()
            {
                StopCoroutine("OnActivate");
                if (Input.GetKeyDown(KeyCode.H))
                {
                    OnCursorSelectEnd();
                }
            }

            private void Awake()
            {
                transform.eulerAngles = new Vector3(
                    -90,
                    0,
                    45
                );
                // Fixed world pose; the collider below is stretched along local z so the whole
                // hammer shaft can be clicked.
                transform.position = new Vector3(-2.937f, 6.093f, -3.047f);
                collider = gameObject.AddComponent<BoxCollider>();
                collider.center = new Vector3(0, 0, 0.52f);
                collider.size = new Vector3(0.5f, 0.5f, 2.75f);

                // The collider is added whether or not the model is shown, so a hidden hammer can
                // still be clicked or used with H.
                if (!hideHammerModel.Value)
                {
                    renderingHammer = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("prefabs\\firstpersonanimations\\HammerModel"));
                    renderingHammer.transform.parent = transform;
                    renderingHammer.transform.localPosition = Vector3.zero;
                    renderingHammer.transform.eulerAngles = new Vector3(0, 135, 270);
                }
            }

            public override CursorType CursorType => CursorType.Disk;

            public override bool CollisionIs2D => false;

            public override void OnCursorSelectEnd()
            {
                // A count of 0 blocks use and shows the broken message; -1 and any positive count
                // continue to targeting.
                if (UsesLeft == 0 && UsesLeft != -1)
                {
                    StartCoroutine(Singleton<TextDisplayer>.Instance.ShowUntilInput("Sorry you cant use it, its broken. I will fix it when you defeat the boss.", -2.5F, 0.5f));
                }
                else
                {
                    StartCoroutine(this.OnActivate());
                    base.OnCursorSelectEnd();
                }
            }

            protected List<CardSlot> GetAllTargets()
            {
                return Singleton<BoardManager>.Instance.PlayerSlotsCopy;
            }

            protected List<CardSlot> GetValidTargets()
            {
                // Starts from the board manager's copy of the player slots and drops empty slots
                // and cards carrying HammerImmunity on themselves or a child.
                List<CardSlot> t = Singleton<BoardManager>.Instance.PlayerSlotsCopy;
                t.RemoveAll(x => (x == null || x.Card == null || x.Card.GetComponentInChildren<HammerImmunity>()));
                return t;
            }

            /// <summary>
            /// Only empty slots and immune cards get a message; any other invalid slot is ignored
            /// silently.
            /// </summary>
            public void OnInvalidTargetSelected(CardSlot slot)
            {
                if (slot == null || slot?.Card == null)
                {
                    StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("This slot has no card."));
                }
                else if (slot.Card.GetComponentInChildren<HammerImmunity>())
                {
                    StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("This card has hammer immunity."));
                }
            }

            public IEnumerator OnValidTargetSelected(CardSlot targetSlot)
            {
                if (targetSlot.Card != null)
                {
                    // Deals 100 damage with no attacking card.
                    yield return targetSlot.Card.TakeDamage(100, null);
                    // Example: a count of 3 becomes 2 and the message reports 2; -1 is never
                    // decremented and the message reports -1; a count at or below 0, other than
                    // -1, changes nothing and shows no message.
                    switch (UsesLeft)
                    {
                        case int uses when uses <= 0 && uses != -1:
                            break;
                        default:
                            if (UsesLeft != -1)
                                UsesLeft -= 1;
                            StartCoroutine(Singleton<TextDisplayer>.Instance.ShowUntilInput(string.Format("You have {0} uses left. I will fix it when you defeat the boss.", UsesLeft), -2.5F, 0.5f));
                            break;
                    }
                }
                // Pause before OnActivate switches the view back to the hand.
                yield return new WaitForSeconds(0.65f);
                yield break;

            }

            public IEnumerator OnActivate()
            {
                CardSlot target = null;
                Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
                // All player slots can be hovered, but only the filtered ones are accepted.
                // Choosing one stores it in target. Choosing is cancelled when the view leaves the
                // board or the player's main phase ends.
                yield return Singleton<BoardManager3D>.Instance.ChooseTarget(this.GetAllTargets(), this.GetValidTargets(), delegate (CardSlot slot)
                {
                    target = slot;
                }, new Action<CardSlot>(this.OnInvalidTargetSelected), delegate (CardSlot slot)
                {
                }, () => Singleton<ViewManager>.Instance.CurrentView != View.Board || !Singleton<TurnManager>.Instance.IsPlayerMainPhase, CursorType.Disk);
                // target stays null when the choice was cancelled, so no damage is dealt and no
                // use is spent.
                if (!target.SafeIsUnityNull())
                {
                    yield return this.OnValidTargetSelected(target);
                }
                // Returns to the hand view whether or not a card was destroyed.
                Singleton<ViewManager>.Instance.SwitchToView(View.Hand, false, false);
                yield break;
            }
        }

        /// <summary>
        /// Used only as a marker component; ApplyAppearance does nothing.
        /// </summary>
        public class HammerImmunity : CardAppearanceBehaviour
        {
            public override void ApplyAppearance()
            {

            }
        }

        [HarmonyPatch(typeof(Part1BossOpponent), "OutroSequence")]
        class RegenHammer
        {
            /// <summary>
            /// Wraps the original coroutine and yields it first, so the reset happens only after
            /// the boss outro has finished.
            /// </summary>
            [HarmonyPostfix]
            static IEnumerator Postfix(IEnumerator numerator, bool wasDefeated)
            {
                yield return numerator;
                if (wasDefeated)
                {
                    // Writes the same save key as the UsesLeft setter, restoring the configured
                    // count.
                    ModdedSaveManager.RunState.SetValue(PluginGuid, "UsesLeft", Usages.Value);
                    if (!hammerDialogCompleted.Value)
                        yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("I repaired your hammer.", -2.5F, 0.5f);
                }
            }
        }

        [HarmonyPatch(typeof(RunState), "Initialize")]
        class SaveTheUses
        {
            [HarmonyPostfix]
            static void Postfix(RunState __instance)
            {
                // Runs each time a run state is initialized, so every new run starts with the
                // configured count.
                ModdedSaveManager.RunState.SetValue(PluginGuid, "UsesLeft", Usages.Value);
            }
        }

        [HarmonyPatch(typeof(TurnManager), "GameSequence")]
        class RevealingTheHammer
        {
            [HarmonyPostfix]
            static IEnumerator Postfix(IEnumerator numerator)
            {
                // Runs before the original game sequence, creating a new hammer object for each
                // battle in the cabin scene.
                if (SceneLoader.ActiveSceneName == "Part1_Cabin")
                {
                    hammerObject = new GameObject("Kopies Hammer");
                    hammerObject.AddComponent<NonItemHammerBehaviour>();
                    if (!hammerDialogCompleted.Value)
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.BossSkull, false, false);
                        yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("A hammer you can use to destroy your cards. Use it with caution. It might break", -2.5F, 0.5f);
                        // Saved to the config file, so the introduction dialogue is skipped on
                        // later battles and sessions.
                        hammerDialogCompleted.Value = true;
                        HammerMod.mod.Config.Save();
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
                    }
                }
                yield return numerator;
            }
        }

        [HarmonyPatch(typeof(Opponent), "CleanUp")]
        class ClearingTheHammer
        {
            [HarmonyPostfix]
            static IEnumerator Postfix(IEnumerator numerator)
            {
                // Destroys the hammer only after the original cleanup has completed.
                yield return numerator;
                if (hammerObject != null && !hammerObject.SafeIsUnityNull())
                {
                    UnityEngine.Object.Destroy(hammerObject);
                }
            }
        }

        public static ConfigEntry<bool> hammerDialogCompleted;

        public static ConfigEntry<bool> hideHammerModel;
        /// <summary>
        /// Shared between the spawning and clearing patches; it holds the most recently spawned
        /// hammer.
        /// </summary>
        public static GameObject hammerObject;
    }
}
