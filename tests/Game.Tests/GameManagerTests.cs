using System.Linq;
using UnityEngine;
using Xunit;

public class GameManagerTests : GameTest
{
    [Fact]
    public void LevelIndexesOnlyMoveForward()
    {
        GameManager game = GameManager.Instance;
        game.CurrentLevelIndex = 3;
        // A lower value is ignored here and for PassLevelIndex. The asserts expect 3 and 2 to be
        // kept, and expect 3 to be written under KEY_CURRENT_LEVEL_INDEX.
        game.CurrentLevelIndex = 2;
        game.PassLevelIndex = 2;
        game.PassLevelIndex = 1;
        Assert.Equal(3, game.CurrentLevelIndex);
        Assert.Equal(2, game.PassLevelIndex);
        Assert.Equal(3, PlayerPrefs.GetInt(GameManager.KEY_CURRENT_LEVEL_INDEX));

        // With AllLevelPass set, CurrentLevelIndex reads 100 whatever is stored. GameTest.Dispose
        // clears the flag again because it is static.
        GameManager.AllLevelPass = true;
        Assert.Equal(100, game.CurrentLevelIndex);
    }

    [Fact]
    public void SidebarSoundSoundsOnceInThreeCallsWithoutRepeats()
    {
        GameManager game = GameManager.Instance;
        for (int call = 1; call <= 18; call++)
        {
            game.PlayRandomSidebarSoundEffect();
            // (call + 2) / 3 gives 1, 1, 1 for calls 1 to 3 and 2 for call 4, so the first call
            // sounds and then every third one does. After 18 calls, six sounds have played.
            Assert.Equal((call + 2) / 3, SidebarSounds().Length);
        }
        Assert.Equal(6, SidebarSounds().Distinct().Count());

        // This 19th call falls on the beat, since (19 + 2) / 3 = 7. The call that names index 2
        // must still leave sound 2 as the last one printed.
        game.PlayRandomSidebarSoundEffect();
        game.PlayRandomSidebarSoundEffect(2);
        Assert.Equal("[sound] SidebarSoundEffect/2", SidebarSounds().Last());
    }

    string[] SidebarSounds()
    {
        return Lines.Where(l => l.StartsWith("[sound] SidebarSoundEffect/")).ToArray();
    }

    [Fact]
    public void SavedValuesAreReadBackByANewInstance()
    {
        GameManager game = GameManager.Instance;
        game.CurrentLevelIndex = 4;
        game.PassLevelIndex = 3;
        game.MapPlayerIndex = 5;
        game.ClothIndex = 2;
        Assert.Equal(GameManager.HAIR_LENGTH.LONG, game.GetHairLength(GameManager.HAIR_TYPE.BACK));
        Assert.Equal(0, game.GetHairColor(GameManager.HAIR_TYPE.BACK));
        game.SetHair(GameManager.HAIR_TYPE.BACK, GameManager.HAIR_LENGTH.SHORT, 3);
        game.SetHair(GameManager.HAIR_TYPE.LEFT, GameManager.HAIR_LENGTH.MIDDLE, 7);
        // Hair is saved only on request, as length × 100 + colour.
        Assert.Equal(100, PlayerPrefs.GetInt("KEY_HAIR_BACK", 100));
        // The hair is written only here. 303 splits as 3 × 100 + 3 for Back set to SHORT with
        // colour 3, and 207 as 2 × 100 + 7 for Left set to MIDDLE with colour 7.
        game.SaveHairData();
        Assert.Equal(303, PlayerPrefs.GetInt("KEY_HAIR_BACK"));
        Assert.Equal(207, PlayerPrefs.GetInt("KEY_HAIR_LEFT"));

        EngineRunner.Reset();
        // The engine reset and the cleared _instance field leave PlayerPrefs as the only place the
        // next Instance can read the values from.
        NewInstance<GameManager>();
        game = GameManager.Instance;
        Assert.Equal(4, game.CurrentLevelIndex);
        Assert.Equal(3, game.PassLevelIndex);
        Assert.Equal(5, game.MapPlayerIndex);
        Assert.Equal(2, game.ClothIndex);
        Assert.Equal(GameManager.HAIR_LENGTH.SHORT, game.GetHairLength(GameManager.HAIR_TYPE.BACK));
        Assert.Equal(3, game.GetHairColor(GameManager.HAIR_TYPE.BACK));
        Assert.Equal(GameManager.HAIR_LENGTH.MIDDLE, game.GetHairLength(GameManager.HAIR_TYPE.LEFT));
        Assert.Equal(7, game.GetHairColor(GameManager.HAIR_TYPE.LEFT));
    }
}
