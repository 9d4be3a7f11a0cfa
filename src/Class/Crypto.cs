/*
 * Gives the player a scouting mode that the skill toggles on and off, while the per-frame aura
 * shows a small glider model in front of the camera as long as the mode is on. Turning the mode on
 * records the character's center and resets camOffset. Turning it off warps the character back to
 * the recorded center. While the mode is on, the W, A, S, D, Space and Left Shift keys add to
 * camOffset along the camera's axes, scaled by frame time. Passing out or dying forces the mode
 * off, so the model is cleared on the next aura tick.
 */
using HarmonyLib;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using Peak.Afflictions;
using static UnityEngine.Object;

namespace AnotherClassMod.Class
{
    public class Crypto : BaseClass
    {
        /// <summary>
        /// Character center captured when the mode turns on; the skill warps the character back
        /// here when the mode turns off.
        /// </summary>
        private Vector3 lockPostion = new Vector3();

        public Vector3 camOffset { get; set; }
        public bool isCamMoving { get; set; } = false;
        /// <summary>
        /// Units per second added to camOffset; for example, holding W for 0.5 s moves it 3 units
        /// along the camera's forward axis.
        /// </summary>
        private float camSpeed = 6.0f;

        /// <summary>
        /// Glider instance parented to the camera; null when none is shown.
        /// </summary>
        private GameObject? currentLocalModel;

        public Crypto() 
        {
            ClassTrigger = Aura;

            ClassSkill = Skill;
            ClassSkillCoolDown = 1.0f;
            ClassColor = "#70E000";  
        }

        private void Aura()
        {
            // Checked every frame so a knocked-out or dead character cannot stay in the mode; the
            // else branch below then removes the model.
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead)
            {
                isCamMoving = false;
            }

            if (isCamMoving)
            {
                Transform cam = Camera.main.transform;
                Vector3 input = Vector3.zero;
                if (Input.GetKey(KeyCode.W)) input += cam.forward;
                if (Input.GetKey(KeyCode.S)) input -= cam.forward;
                if (Input.GetKey(KeyCode.A)) input -= cam.right;
                if (Input.GetKey(KeyCode.D)) input += cam.right;
                if (Input.GetKey(KeyCode.Space)) input += cam.up;
                if (Input.GetKey(KeyCode.LeftShift)) input -= cam.up;
                camOffset += input * Time.deltaTime * camSpeed;

                // Runs every frame while the mode is on, so the model is destroyed and spawned
                // again each frame.
                LoadItemToScreenCenter();

            }
            else
            {
                ClearCurrentModel();
            }
        }

        private bool Skill()
        {
            if (Character.localCharacter.data.fullyPassedOut || Character.localCharacter.data.dead)
            {
                isCamMoving = false;
                return false;
            }

            isCamMoving = !isCamMoving;
            if (isCamMoving)
            {
                // Each session starts with the offset 3 units straight up.
                camOffset = Vector3.up * 3.0f;
                lockPostion = Character.localCharacter.Center;
            }
            else
            {
                // Calls the character's WarpPlayerRPC method by reflection, directly on the local
                // character, with the saved position and false, instead of sending it through the
                // photon view.
                AccessTools.Method(typeof(Character), "WarpPlayerRPC")
                    .Invoke(Character.localCharacter, new object[] { lockPostion, false });
            }

            return true;
        }
        public override string InnerText_ClassDescription()
        {
            switch (LocalizedText.CURRENT_LANGUAGE) {
                case LocalizedText.Language.SimplifiedChinese: return "技能：召唤皇帝的新无人机（可交互、右键、ping）";
                default: return "[Skill] Summon the Emperor's New Drone(right click, ping).";
            }
        }

        public override string InnerText_ClassName()
        {
            switch (LocalizedText.CURRENT_LANGUAGE) {
                case LocalizedText.Language.SimplifiedChinese: return "DJI高手";
                default: return "Crypto";
            }
        }
        public void LoadItemToScreenCenter()
        {
            // Clearing first keeps at most one model alive.
            ClearCurrentModel();
            string prefabPath = "0_Items/Glider"; 
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            if (prefab == null) return;
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            // Places the model 4 units ahead of and 0.5 units below the camera, facing the same
            // way; parenting it afterwards keeps it in that place as the camera moves.
            Vector3 spawnPos = camera.transform.position + camera.transform.forward * 4f + camera.transform.up * -0.5f;
            currentLocalModel = UnityEngine.Object.Instantiate(prefab, spawnPos, camera.transform.rotation);
            currentLocalModel.transform.localScale *= 0.3f;
            currentLocalModel.transform.SetParent(camera.transform);
        }

        public void ClearCurrentModel()
        {
            if (currentLocalModel != null)
            {
                UnityEngine.Object.Destroy(currentLocalModel);
                currentLocalModel = null;
            }
        }

        public override void Dispose()
        {
            // Another class taking this one's place clears the model too, as no aura tick follows.
            ClearCurrentModel();
            base.Dispose();
        }
    }
}
