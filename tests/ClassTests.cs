/*
 * Exercises the mod's classes in play. Every test starts a host game through GameTest, and most
 * pick a class with Pick and drive frames with Host.RunLine. Each then checks statuses,
 * afflictions, positions, the screen text, or the RPC lines collected in Output. Several tests
 * pick a second class part-way through, so they check both that a class takes effect and that the
 * previous class's effect is undone. The static SelectedClass and HarmonyTemp members carry the
 * class state between those steps.
 */
using System.IO;
using System.Linq;
using AnotherClassMod;
using AnotherClassMod.Class;
using Peak.Afflictions;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static CharacterAfflictions.STATUSTYPE;

public class ClassTests : GameTest
{
    /// <summary>
    /// Keeps only whether an affliction of the type is present and throws away the affliction
    /// found.
    /// </summary>
    static bool Has(Character c, Affliction.AfflictionType type) => c.refs.afflictions.HasAfflictionType(type, out _);

    [Fact]
    public void CookAuraLowersHungerAndSkillPutsAStovetopInHand()
    {
        WriteConfig("[Stamina]\nMaxStaminaBarPrecentCoefficient = 1.5\n");
        Host.Start();
        Pick<Cook>();
        Local.refs.afflictions.SetStatus(Hunger, 0.5f);
        Host.RunLine("1.1");
        // Hunger starts at 0.5, so the upper bound just under 0.5 proves the aura lowered it, and
        // the lower bound of 0.4 rules out a drop of more than 0.1.
        Assert.InRange(Status(Local, Hunger), 0.4f, 0.49999f);
        Host.RunLine("F");
        // The skill is checked by the name of the item in hand, which carries the "(Clone)" that
        // Instantiate appends to the loaded prefab.
        Assert.Equal("0_Items/PortableStovetopItem(Clone)", Local.refs.items.currentItem.name);
    }

    [Fact]
    public void CryptoFliesAFreeCameraWhileTheCharacterStaysAndWarpsBack()
    {
        Host.Start();
        Pick<Crypto>();
        Host.RunLine("F");
        Host.RunLine("W E Mouse1 1");
        Assert.Equal("(0.00, 3.00, 6.00)", Camera.main.transform.position.ToString());
        // The camera has moved to (0, 3, 6) while Local.Center is still the origin, so the flight
        // moves the camera and not the character.
        Assert.Equal(Vector3.zero, Local.Center);
        Assert.True(Local.input.interactIsPressed && Local.input.useSecondaryIsPressed);
        Assert.Null(Local.refs.grabbing.reachTarget);
        Assert.Contains(Engine.SceneObjects, go => go.name == "0_Items/Glider(Clone)");

        // The character is moved 20 below the origin before the skill ends, so the next check
        // shows that ending it warps the character back to the origin.
        Local.transform.position = new Vector3(0, -20, 0);
        Host.RunLine("F");
        Assert.Equal(Vector3.zero, Local.Center);
        Host.RunLine("W 1");
        Assert.Equal("(0.00, 0.00, 2.00)", Camera.main.transform.position.ToString());
        Assert.Equal(Bob(), Local.refs.grabbing.reachTarget);
        Assert.DoesNotContain(Engine.SceneObjects, go => go.name == "0_Items/Glider(Clone)");

        // Another class picked while flying takes the glider away too.
        Host.RunLine("F 1");
        Assert.Contains(Engine.SceneObjects, go => go.name == "0_Items/Glider(Clone)");
        // RightArrow switches to another class, as the Gibbon test shows it reaching Medic, and
        // the glider must vanish with the switch.
        Host.RunLine("RightArrow");
        Assert.DoesNotContain(Engine.SceneObjects, go => go.name == "0_Items/Glider(Clone)");
    }

    static Character Bob() => Player("Bob");

    [Fact]
    public void DancerPicksAPartnerAndBothGetFasterBoiWhenClose()
    {
        Host.Start();
        Pick<Dancer>();
        Host.RunLine("F");
        Assert.Contains("Partner: Bob", Host.Screen());
        // Runs at most 120 empty lines and stops as soon as FasterBoi appears, so the test does
        // not fix how many frames the aura needs; the assertion after it fails if 120 were not
        // enough.
        for (int i = 0; i < 120 && !Has(Local, Affliction.AfflictionType.FasterBoi); i++) Host.RunLine("");
        Assert.True(Has(Local, Affliction.AfflictionType.FasterBoi));
        // The exact RPC text, sent to Bob's client, ties the test to the format in which Output
        // records RPC calls.
        Assert.Contains("RPC RPC_AddAffliction_Affliction_FasterBoi((0.00, 0.00, 0.00), 8, 2) on view 999994869 sent to #02 'Bob'", Output.ToString());
    }

    [Fact]
    public void DancerSwitchesToEachOtherPlayerInTurn()
    {
        Host.Start();
        // Dave is added as a fourth player, so four casts cover Bob, Carol and Dave and then wrap
        // back to Bob.
        Host.AddPlayer(4, "Dave", new Vector3(0, 0, 3));
        Pick<Dancer>();
        foreach (var partner in new[] { "Bob", "Carol", "Dave", "Bob" })
        {
            Host.RunLine("F 1.1");
            Assert.Contains($"Partner: {partner}", Host.Screen());
        }
    }

    [Fact]
    public void EndurerAuraAddsExtraStaminaAndSkillGivesInfiniteStamina()
    {
        Host.Start();
        Pick<Endurer>();
        Host.RunLine("1.1");
        // Only a positive amount is required, so any extra stamina from the aura passes.
        Assert.True(Local.data.extraStamina > 0);
        Host.RunLine("F");
        Assert.True(Has(Local, Affliction.AfflictionType.InfiniteStamina));
        // Stamina is read before UseStamina and compared after it: with InfiniteStamina active,
        // using 0.1 must leave it unchanged.
        var stamina = Local.data.currentStamina;
        Local.UseStamina(0.1f, false);
        Assert.Equal(stamina, Local.data.currentStamina);
    }

    [Fact]
    public void GibbonPullsTheFarthestAllyWithin12AndReaches6InsteadOf4()
    {
        Host.Start();
        Pick<Gibbon>();
        Host.RunLine("F");
        // Bob and Carol are both alive here, and the warp goes to Carol, the farthest ally by the
        // test name, with the target point (0, 2, 0).
        Assert.Contains("RPC WarpPlayerRPC((0.00, 2.00, 0.00), False) on view 3001 sent to #03 'Carol'", Output.ToString());

        // Bob is moved to x = 5, which is beyond the normal reach of 4 but inside the Gibbon's 6
        // from the test name, so he becomes the reach target.
        Bob().transform.position = new Vector3(5, 0, 0);
        Host.RunLine("1.1");
        Assert.Equal(Bob(), Local.refs.grabbing.reachTarget);
        Host.RunLine("RightArrow 1.1");
        Assert.IsType<Medic>(SelectedClass.CurrentClass);
        // After the switch to Medic, the extended reach is gone and no reach target remains.
        Assert.Null(Local.refs.grabbing.reachTarget);
    }

    [Fact]
    public void GibbonAndRescuerSkipTheDeadAndFailWhenOnlyTheCasterIsLeft()
    {
        Host.Start();
        Pick<Gibbon>();
        Player("Carol").data.dead = true;
        Host.RunLine("F");
        // With Carol dead, the warp goes to Bob on view 2001 instead of to Carol on view 3001, so
        // dead players are skipped.
        Assert.Contains("RPC WarpPlayerRPC((0.00, 2.00, 0.00), False) on view 2001 sent to #02 'Bob'", Output.ToString());
        Pick<Rescuer>();
        // Bob is killed as well, leaving only the caster alive: the Rescuer's skill must leave
        // Local at the origin and not start the cooldown, and the Gibbon picked next must fail the
        // same way.
        Bob().data.dead = true;
        Bob().transform.position = new Vector3(0, -5, 0);
        Host.RunLine("F");
        Assert.Equal(Vector3.zero, Local.Center);
        Assert.False(SelectedClass.CurrentClass.IsCoolDown);
        Pick<Gibbon>();
        Host.RunLine("F");
        Assert.False(SelectedClass.CurrentClass.IsCoolDown);
    }

    [Fact]
    public void MedicAuraHealsNearbyAndSkillGivesMilkInvincibility()
    {
        Host.Start();
        Pick<Medic>();
        Local.refs.afflictions.SetStatus(Spores, 0.1f);
        Host.RunLine("1.1");
        // Injury starts at 0.2, as the range test shows, and Spores are set to 0.1 here; each must
        // fall by the same 0.01, to 0.19 and 0.09.
        Assert.Equal(0.19f, Status(Local, Injury), 4);
        Assert.Equal(0.09f, Status(Local, Poison), 4);
        Assert.Equal(0.09f, Status(Local, Spores), 4);
        Host.RunLine("F");
        Local.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.Invincibility, out var milk);
        // The invincibility must carry isFromMilk, so invincibility from another source would fail
        // this check.
        Assert.True(((Affliction_Invincibility)milk).isFromMilk);
    }

    [Fact]
    public void PorterLightensWeightGivesLowGravityAndSixBackpackSlots()
    {
        Host.Start();
        Pick<Porter>();
        Host.RunLine("1.1");
        // The aura takes Weight to 0.14 against the 0.2 it returns to after the switch below, a
        // reduction of 0.06.
        Assert.Equal(0.14f, Status(Local, Weight), 4);
        Host.RunLine("F");
        Local.refs.afflictions.HasAfflictionType(Affliction.AfflictionType.LowGravity, out var gravity);
        Assert.Equal(5, ((Affliction_LowGravity)gravity).lowGravAmount);

        var data = new BackpackData();
        data.Init();
        Assert.Equal(6, data.itemSlots.Length);
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // BinaryWriter writes each name length-prefixed, and six names fill every slot; Lantern
        // lands in index 5, which needs the six-slot array the Porter gives.
        foreach (var item in new[] { "Rope", "Flare", "", "", "Marshmallow", "Lantern" }) writer.Write(item);
        stream.Position = 0;
        data.DeserializeValue(new BinaryReader(stream));
        Assert.Equal("Lantern", data.itemSlots[5].itemName);
        var backpack = new GameObject("Backpack");
        var visuals = backpack.AddComponent<BackpackVisuals>();
        visuals.RefreshVisuals();
        Assert.Equal(6, visuals.slotVisuals.Count);
        var wheel = backpack.AddComponent<BackpackWheel>();
        wheel.InitWheel(new BackpackReference(), 4, BackpackSlot.BackpackType.Backpack);
        // The same InitWheel call with 4 gives 7 slices with 6 active under the Porter, and 5 with
        // 4 active after the switch below; in both cases there is one slice more than the active
        // ones.
        Assert.Equal((7, 6), (wheel.slices.Length, wheel.slices.Count(s => s.gameObject.activeSelf)));

        // Another class in the party's place: the weight goes back and the wheel stays at 4.
        Host.RunLine("LeftArrow 1.1");
        Assert.Equal(0.2f, Status(Local, Weight), 4);
        // The static HarmonyTemp.WeightReduce must also be back at 0 once another class is picked.
        Assert.Equal(0f, HarmonyTemp.WeightReduce);
        var other = backpack.AddComponent<BackpackWheel>();
        other.InitWheel(new BackpackReference(), 4, BackpackSlot.BackpackType.Backpack);
        Assert.Equal((5, 4), (other.slices.Length, other.slices.Count(s => s.gameObject.activeSelf)));
    }

    [Fact]
    public void RescuerAuraReachesPassedOutAlliesAndSkillWarpsAboveTheLowest()
    {
        Host.Start();
        Pick<Rescuer>();
        Host.RunLine("1.1");
        // The aura's reach to passed-out allies is checked through the RPC it sends to Others, not
        // through any ally's status.
        Assert.Contains("RPC RPC_SubtractStatus_WhoPassOut((0.00, 0.00, 0.00), 5, Injury, 0.01) on view 999994869 sent to Others", Output.ToString());
        Host.RunLine("F");
        // Local ends at (8, -4, 0), the point the test name calls above the lowest ally.
        Assert.Equal(new Vector3(8, -4, 0), Local.Center);
    }

    [Fact]
    public void SoulChainerEvensInjuryAndAbsorbsEveryonesStatuses()
    {
        Host.Start();
        Pick<SoulChainer>();
        Host.RunLine("1.1");
        // With three characters evened out, each holds 0.5 / 3 of Injury, a shared total of 0.5.
        Assert.Equal(0.5f / 3, Status(Local, Injury), 4);

        Local.refs.afflictions.SetStatus(Injury, 0.2f);
        Player("Carol").refs.afflictions.SetStatus(Injury, 0.1f);
        Player("Carol").refs.afflictions.SetStatus(Cold, 0.4f);
        Host.RunLine("F");
        Assert.Equal(0.6f, Status(Local, Injury), 4);
        // Carol's Cold of 0.4, set just before the skill, appears unchanged on Local afterwards.
        Assert.Equal(0.4f, Status(Local, Cold), 4);
        Assert.Equal(0.1f, Status(Local, Poison), 4);
        // All seven statuses of the other players are set to 0 on their clients, so the absorbed
        // statuses leave them.
        Assert.Contains("RPC RPC_SetStatus_Chain_Skill(0, 0, 0, 0, 0, 0, 0) on view 999994869 sent to Others", Output.ToString());
    }

    [Fact]
    public void SoulChainerCapsTheAbsorbedTotalAt2KeepingTheRatio()
    {
        Host.Start();
        Pick<SoulChainer>();
        Bob().refs.afflictions.SetStatus(Poison, 1.9f);
        Player("Carol").refs.afflictions.SetStatus(Spores, 1f);
        Host.RunLine("F");
        // The seven status types are summed on Local and must come to exactly 2. Poison must stay
        // twice Spores, so the cap scales every status by one factor.
        var absorbed = new[] { Hunger, Injury, Poison, Spores, Drowsy, Hot, Cold }.Sum(s => Status(Local, s));
        Assert.Equal(2f, absorbed, 4);
        Assert.Equal(Status(Local, Poison), 2 * Status(Local, Spores), 4);
    }

    [Fact]
    public void TimeTravelerRestoresRecordedPositionAndStatuses()
    {
        Host.Start();
        Pick<TimeTraveler>();
        Host.RunLine("V");
        // V records the state, confirmed by "Time Saved" on screen, before the character moves and
        // takes Poison.
        Assert.Contains("Time Saved", Host.Screen());
        Host.RunLine("W 1");
        Local.refs.afflictions.SetStatus(Poison, 0.5f);
        Assert.NotEqual(Vector3.zero, Local.Center);
        Host.RunLine("F");
        Assert.Equal(Vector3.zero, Local.Center);
        // The 0.5 of Poison set after saving returns to 0.1, so the restore replaces statuses as
        // well as the position.
        Assert.Equal(0.1f, Status(Local, Poison), 4);
        // The restore also reaches Bob, who is sent a warp to (3, 0, 0).
        Assert.Contains("RPC WarpPlayerRPC((3.00, 0.00, 0.00), False) on view 2001 sent to #02 'Bob'", Output.ToString());
    }

    [Fact]
    public void WarlockRitualOf5SecondsRevivesThePassedOutNextToYou()
    {
        Host.Start();
        Pick<Warlock>();
        Host.RunLine("Mouse1 4.8");
        // 4.8 of ritual leaves Carol passed out, while a further 0.4, 5.2 in total, passes the 5
        // in the test name and revives her next to the caster.
        Assert.True(Player("Carol").data.passedOut);
        Host.RunLine("Mouse1 0.4");
        Assert.False(Player("Carol").data.passedOut);
        Assert.Equal(new Vector3(0, 2, 0), Player("Carol").Center);
    }

    [Fact]
    public void RpcEffectsApplyOnlyWithinTheirRange()
    {
        Host.Start();
        Host.RunLine("1");
        var view = SelectedClass.Instance.photonView;
        // Each RPC below is centred 50 from Local at the origin, farther than its radius of 8 or
        // 15, so none may change Local.
        var far = new Vector3(50, 0, 0);
        view.RPC("RPC_SubtractStatus", RpcTarget.All, far, 8f, Injury, 0.1f);
        view.RPC("RPC_AddStatus", RpcTarget.All, far, 8f, Cold, 0.1f);
        view.RPC("RPC_AddExtraStamina", RpcTarget.All, far, 15f, 0.2f, 0.05f);
        view.RPC("RPC_AddAffliction_InfiniteStamina", RpcTarget.All, far, 15f, 2.5f);
        Assert.Equal(0.2f, Status(Local, Injury), 4);
        Assert.Equal(0f, Status(Local, Cold));
        Assert.Equal(0f, Local.data.extraStamina);
        Assert.False(Has(Local, Affliction.AfflictionType.InfiniteStamina));

        // Even the call at the origin with radius 100, which covers Local, leaves
        // HarmonyTemp.WeightReduce at 0, as does the far call.
        view.RPC("RPC_WeightReduce", RpcTarget.All, Vector3.zero, 100f, 0.3f);
        view.RPC("RPC_WeightReduce", RpcTarget.All, far, 10f, 0.3f);
        Assert.Equal(0f, HarmonyTemp.WeightReduce);
        // Local is not passed out, so this variant must leave Injury at 0.2 even at the origin.
        view.RPC("RPC_SubtractStatus_WhoPassOut", RpcTarget.All, Vector3.zero, 5f, Injury, 0.1f);
        Assert.Equal(0.2f, Status(Local, Injury), 4);
    }
}
