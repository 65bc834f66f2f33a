/*
 * Drives the game end to end by sending text commands such as "click", "wait" and "mouse" to Host,
 * then checks scene objects, HUD text, PlayerPrefs and captured console output. The constructor
 * runs once per test: it redirects Console into a StringWriter, points PlayerPrefs at a new temp
 * file, resets Engine and starts Host, so no test sees another's saved best wave or log text.
 * Helpers find objects by type, tag or name, place prefabs taken from the live spawners, and wrap
 * multi-step setups such as parking the first wave or losing wave one. Parallel runs are disabled
 * for the assembly because the redirected console, Time.timeScale and GameManager.Instance are
 * process-wide.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, played on the scenes that host/ lays out, then the rules they rest on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Assertions search this text for markers such as "Playing click once" or "Not enough money!",
    /// and some count a marker by splitting the text on it.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Set before Host.Start, so anything written while the first scene comes up also lands in
        // output.
        Console.SetOut(output);
        // A new empty file per test leaves HighestWave unset, which is why the menu starts at
        // "Highest Wave: 0".
        PlayerPrefs.path = Path.GetTempFileName();
        Engine.Reset();
        Host.Start();
    }

    static void Do(string command) => Host.Command(command);

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Single throws when no label, or more than one, has that name, so a duplicated HUD label
    /// fails the test instead of being read wrongly.
    /// </summary>
    static string Text(string name) => Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.gameObject.name == name).text;

    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    /// <summary>
    /// Red cells are told apart from other PlayerCell-tagged objects only by a name starting with
    /// "Red".
    /// </summary>
    static GameObject[] RedCells() => Tagged("PlayerCell").Where(c => c.name.StartsWith("Red")).ToArray();

    static GameObject Place(GameObject prefab, Vector3 position) => Object.Instantiate(prefab, position, Quaternion.identity);

    /// <summary>
    /// Uses the spawner's own prefab, so a placed virus matches wave viruses but arrives outside
    /// the wave's timing.
    /// </summary>
    static GameObject PlaceVirus(Vector3 position) => Place(Find<VirusSpawner>().virusPrefab, position);

    /// <summary>
    /// A button's title text is also the label that a "click" command targets.
    /// </summary>
    static string[] Offers() => Object.FindObjectsOfType<UpgradeOptionButton>().Select(b => b.titleText.text).ToArray();

    /// <summary>Opens the shop anew until it offers that upgrade.</summary>
    static void Offer(string title)
    {
        // Each pass rerolls the shop and waits 0.02 s so the new buttons exist before Offers reads
        // them again. The loop ends only when some button shows the title.
        while (!Offers().Contains(title))
        {
            Find<ShopManager>().RefreshShop();
            Do("wait 0.02");
        }
    }

    /// <summary>Lets the whole first wave spawn, then moves it far out of reach.</summary>
    static void ParkTheWave()
    {
        // At the 0.5 s delay, wave one's five viruses spawn near 0, 0.5, 1.0, 1.5 and 2.0 s, so
        // 2.1 s covers all of them.
        Do("wait 2.1");
        // The viruses stay alive, so the wave is not cleared and the spawners keep running, but at
        // (50, 50) they are far from any cell near the centre.
        foreach (GameObject virus in Tagged("Virus"))
            virus.transform.position = new Vector3(50f, 50f, 0f);
    }

    /// <summary>Wave 1 until its first red cell spawns, then a virus on that cell.</summary>
    static void LoseWaveOne()
    {
        Do("click Next Wave");
        // The first red cell appears 5 s after Next Wave; the red-cell test sees none at 4.9 s and
        // one at 5.1 s.
        Do("wait 5.1");
        foreach (GameObject cell in RedCells())
            PlaceVirus(cell.transform.position);
        // With a virus on every red cell, the 0.1 s wait lets the contacts remove them, which ends
        // the run.
        Do("wait 0.1");
    }

    [Fact]
    public void Menu_shows_the_best_wave_and_Play_loads_the_game()
    {
        Assert.Equal("Highest Wave: 0", Text("HighestWaveText"));
        Do("click Play");
        Assert.NotNull(Find<GameManager>());
        // Play replaces the menu scene, so no MainMenu object remains.
        Assert.Null(Find<MainMenu>());
    }

    [Fact]
    public void One_music_track_plays_across_scenes_and_a_button_plays_the_click()
    {
        AudioManager audio = AudioManager.Instance;
        Do("click Play");
        Assert.Contains("Playing click once", output.ToString());
        Find<GameManager>().GoToMainMenu();
        Do("wait 0.04");
        // The AudioManager from the menu survives the round trip, there is only one, and only one
        // "Playing music" line is logged across both scenes.
        Assert.Same(audio, Find<AudioManager>());
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
        Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("Playing music"));
    }

    [Fact]
    public void Shop_opens_with_three_different_upgrades_and_the_HUD()
    {
        Do("click Play");
        Assert.True(Find<VirusSpawner>().IsShopOpen());
        UpgradeOptionButton[] buttons = Object.FindObjectsOfType<UpgradeOptionButton>();
        // Distinct titles number three, so the shop offers no upgrade twice at once.
        Assert.Equal(3, buttons.Select(b => b.titleText.text).Distinct().Count());
        foreach (UpgradeOptionButton button in buttons)
        {
            Assert.NotNull(button.upgradeImage.sprite);
            Assert.Equal(button.upgradeData.upgradeDescription, button.descriptionText.text);
            Assert.Equal("$" + button.upgradeData.price, button.priceText.text);
        }
        Assert.Equal("Wave: 0", Text("WaveText"));
        Assert.Equal("Money: $10", Text("MoneyText"));
        Assert.Equal("Lives: 0", Text("LivesText"));
    }

    /// <summary>
    /// Columns: title, money left from 1000, white fire rate, red cell count, red interval, white
    /// interval. For example, Vaccine leaves 600 (costs 400) and turns the one placed red cell into
    /// 2, while Youth leaves 985 and moves the white interval from 8 to 5.6.
    /// </summary>
    [Theory]
    [InlineData("Great Genetics", 990, 0.5f, 1, 5f, 8f)]
    [InlineData("Vaccine (RARE)", 600, 1f, 2, 5f, 8f)]
    [InlineData("Health Insurance", 950, 1f, 1, 3.5f, 8f)]
    [InlineData("Youth", 985, 1f, 1, 5f, 5.6f)]
    public void Buying_pays_applies_the_upgrade_and_starts_the_wave(string title, int money, float fireRate, int redCells, float redInterval, float whiteInterval)
    {
        Do("click Play");
        // 1000 covers the dearest row, Vaccine at 400.
        GameManager.Instance.playerMoney = 1000;
        // Hand-placed white and red cells give the upgrades something to act on: the white one for
        // fire rate, the red one for Vaccine's copy.
        WhiteBloodCell white = Place(Find<WhiteBloodSpawner>().whiteBloodCellPrefab, new Vector3(2f, 0f, 0f)).GetComponent<WhiteBloodCell>();
        Place(Find<BloodSpawner>().bloodCellPrefab, new Vector3(-2f, 0f, 0f));
        Offer(title);
        Do("click " + title);

        Assert.Equal(money, GameManager.Instance.playerMoney);
        Assert.Equal(fireRate, white.fireRate, 3);
        Assert.Equal(redCells, RedCells().Length);
        Assert.Equal(redInterval, Find<BloodSpawner>().spawnInterval, 3);
        Assert.Equal(whiteInterval, Find<WhiteBloodSpawner>().spawnInterval, 3);
        Assert.Contains("Playing purchase once", output.ToString());
        Assert.False(Find<VirusSpawner>().IsShopOpen());
        Assert.True(Find<BloodSpawner>().gameStarted && Find<WhiteBloodSpawner>().gameStarted);
        Assert.Equal("Wave: 1", Text("WaveText"));
    }

    [Fact]
    public void An_upgrade_that_costs_more_than_the_money_leaves_money_and_shop_as_they_were()
    {
        Do("click Play");
        // Vaccine costs 400, far over the starting $10.
        Offer("Vaccine (RARE)");
        Do("click Vaccine (RARE)");
        Assert.Contains("Not enough money!", output.ToString());
        Assert.Equal(10, GameManager.Instance.playerMoney);
        Assert.True(Find<VirusSpawner>().IsShopOpen());
        Assert.Equal(3, Offers().Length);
    }

    [Fact]
    public void Next_Wave_closes_the_shop_and_starts_the_wave()
    {
        Do("click Play");
        Do("click Next Wave");
        Assert.False(Find<VirusSpawner>().IsShopOpen());
        Assert.True(Find<BloodSpawner>().gameStarted && Find<WhiteBloodSpawner>().gameStarted);
        Assert.Equal(1, GameManager.Instance.currentWave);
        Assert.Equal("Wave: 1", Text("WaveText"));
    }

    [Fact]
    public void A_wave_sends_its_viruses_one_by_one_from_outside_the_screen_to_chase_the_nearest_cell()
    {
        Do("click Play");
        VirusSpawner spawner = Find<VirusSpawner>();
        // Zero chance keeps the first two viruses plain; the chance is raised to 1 before the
        // third spawns.
        spawner.eliteSpawnChance = 0f;
        Do("click Next Wave");
        Do("wait 0.9");
        Assert.Equal(2, Tagged("Virus").Length);
        spawner.eliteSpawnChance = 1f;
        Do("wait 0.5");
        GameObject elite = Tagged("Virus")[2];
        // An elite is scaled to 1.5, has 9 health and is tinted red.
        Assert.Equal(1.5f, elite.transform.localScale.x);
        Assert.Equal(9, elite.GetComponent<VirusScript>().health);
        Assert.Equal(Color.red, elite.GetComponent<SpriteRenderer>().color);
        Do("wait 1.1");
        Assert.Equal(5, Tagged("Virus").Length);
        foreach (GameObject virus in Tagged("Virus"))
            Assert.True(Math.Abs(virus.transform.position.x) > 7.1f || Math.Abs(virus.transform.position.y) > 5.4f);

        Vector3 edge = Tagged("Virus")[0].transform.position;
        foreach (float part in new[] { 0.5f, -1f })
            Place(Find<BloodSpawner>().bloodCellPrefab, edge * part).GetComponent<BloodScript>().moveSpeed = 0f;
        Do("wait 0.5");
        // After 0.5 s the virus is 1 unit closer to the nearer cell, for example from 4 to 3.
        Assert.Equal(Vector2.Distance(edge, edge * 0.5f) - 1f, Vector2.Distance(Tagged("Virus")[0].transform.position, edge * 0.5f), 0.01);
    }

    [Fact]
    public void Red_cells_spawn_follow_the_mouse_pay_and_die_when_a_virus_touches_them()
    {
        Do("click Play");
        Do("click Next Wave");
        ParkTheWave();
        Do("wait 2.8");
        Assert.Empty(RedCells());
        Do("wait 0.2");
        GameObject cell = RedCells().Single();
        // The cell appears inside ±6.7 by ±5.
        Assert.True(Math.Abs(cell.transform.position.x) < 6.7f && Math.Abs(cell.transform.position.y) < 5f);

        Do("mouse 600 450");
        Do("wait 5");
        // Mouse pixel (600, 450) is expected to map near world point (3.33, 2.5), which the cell
        // reaches within 5 s.
        Assert.True(Vector2.Distance(cell.transform.position, new Vector2(3.33f, 2.5f)) < 0.4f);
        // Money went from 10 to 11 while the red cell lived.
        Assert.Equal("Money: $11", Text("MoneyText"));

        PlaceVirus(cell.transform.position);
        Do("wait 0.02");
        // Unity's == reports a destroyed object as null, so it is used here rather than "is null".
        Assert.True(cell == null);
    }

    [Fact]
    public void White_cells_spawn_follow_the_mouse_shoot_the_nearest_virus_in_range_and_die_when_touched()
    {
        Do("click Play");
        Do("click Next Wave");
        ParkTheWave();
        // 2.1 + 5.8 = 7.9 s after Next Wave with no white cell, and 8.1 s with one, matching the 8
        // s white interval.
        Do("wait 5.8");
        Assert.Empty(Object.FindObjectsOfType<WhiteBloodCell>());
        Do("wait 0.2");
        GameObject cell = Find<WhiteBloodCell>().gameObject;
        cell.transform.position = default;
        VirusScript virus = PlaceVirus(new Vector3(3f, 0f, 0f)).GetComponent<VirusScript>();
        virus.moveSpeed = 0f;
        // Both viruses are frozen. The one at 3 is the nearer, and the bullet heads to +x.
        PlaceVirus(new Vector3(-4.5f, 0f, 0f)).GetComponent<VirusScript>().moveSpeed = 0f;

        Do("wait 1");
        Bullet bullet = Find<Bullet>();
        Assert.Equal(new Vector2(5f, 0f), bullet.GetComponent<Rigidbody2D>().linearVelocity);
        Do("wait 0.6");
        // At 5 units per second the bullet covers the 3 units in 0.6 s and is gone, and the virus
        // is left at 2 health.
        Assert.True(bullet == null);
        Assert.Equal(2, virus.health);

        // A bullet placed with no target is still present at 4.9 s and gone by 5.1 s.
        GameObject stray = Place(Find<WhiteBloodCell>().bulletPrefab, new Vector3(0f, -4f, 0f));
        Do("wait 4.9");
        Assert.True(stray != null);
        Do("wait 0.2");
        Assert.True(stray == null);

        PlaceVirus(cell.transform.position);
        Do("wait 0.02");
        Assert.True(cell == null);
    }

    [Fact]
    public void A_virus_at_no_health_pays_plays_its_sound_and_is_removed()
    {
        Do("click Play");
        Do("click Next Wave");
        VirusScript virus = Tagged("Virus")[0].GetComponent<VirusScript>();
        virus.health = 3;
        virus.TakeDamage(2);
        Assert.Equal(10, GameManager.Instance.playerMoney);
        // 3 health minus 2 leaves 1 and pays nothing. The last point pays 5, so money goes from
        // $10 to $15.
        virus.TakeDamage(1);
        Assert.Equal("Money: $15", Text("MoneyText"));
        Assert.Contains("Playing virus death once", output.ToString());
        Do("wait 0.02");
        Assert.True(virus == null);
    }

    [Fact]
    public void A_cleared_wave_grows_the_next_pauses_the_spawners_and_opens_a_fresh_shop()
    {
        Do("click Play");
        VirusSpawner spawner = Find<VirusSpawner>();
        UpgradeOptionButton[] first = Object.FindObjectsOfType<UpgradeOptionButton>();
        Do("click Next Wave");
        Do("wait 2.6");
        // By 2.6 s all five viruses exist, and 9 damage removes each, including elites.
        foreach (GameObject virus in Tagged("Virus"))
            virus.GetComponent<VirusScript>().TakeDamage(9);
        Do("wait 1");
        Assert.True(spawner.IsShopOpen());
        Assert.False(Find<BloodSpawner>().gameStarted || Find<WhiteBloodSpawner>().gameStarted);
        // The buttons from the first shop are destroyed when the fresh shop opens.
        Assert.All(first, button => Assert.True(button == null));
        Assert.Equal(3, Offers().Length);
        Assert.Equal(7, spawner.virusesPerWave);
        // Clearing wave 1 raises the count from 5 to 7 and lowers the delay from 0.5 to 0.45.
        Assert.Equal(0.45f, spawner.spawnDelayBetweenViruses, 3);

        spawner.spawnDelayBetweenViruses = 0.12f;
        Do("click Next Wave");
        // At 0.12 s apart, all seven viruses spawn within 0.9 s.
        Do("wait 0.9");
        Assert.Equal(7, Tagged("Virus").Length);
        foreach (GameObject virus in Tagged("Virus"))
            virus.GetComponent<VirusScript>().TakeDamage(9);
        Do("wait 1");
        // After the next clear, a delay of 0.12 is expected to settle at 0.1, not drop lower.
        Assert.Equal(0.1f, spawner.spawnDelayBetweenViruses, 3);
    }

    [Fact]
    public void Losing_the_last_cell_stops_time_and_keeps_the_best_wave()
    {
        Do("click Play");
        Do("wait 1");
        Assert.Equal(1f, Time.timeScale);
        LoseWaveOne();
        Assert.Equal(0f, Time.timeScale);
        // Losing in wave 1 saves 1 as the best wave, and the menu shows it.
        Assert.Equal(1, PlayerPrefs.GetInt("HighestWave"));
        Assert.Equal("Highest Wave: 1", Text("HighestWaveText"));

        PlayerPrefs.SetInt("HighestWave", 5);
        Do("click Restart");
        LoseWaveOne();
        // The stored 5 beats wave 1, so it is kept.
        Assert.Equal(5, PlayerPrefs.GetInt("HighestWave"));
        Assert.Equal("Highest Wave: 5", Text("HighestWaveText"));
    }

    [Fact]
    public void Restart_lays_the_game_out_anew_and_Main_Menu_shows_the_best_wave()
    {
        Do("click Play");
        LoseWaveOne();
        Do("click Restart");
        // Restart restores normal time, $10, wave 0 and an open shop.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(10, GameManager.Instance.playerMoney);
        Assert.Equal(0, GameManager.Instance.currentWave);
        Assert.Equal("Wave: 0", Text("WaveText"));
        Assert.True(Find<VirusSpawner>().IsShopOpen());

        LoseWaveOne();
        Do("click Main Menu");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Highest Wave: 1", Text("HighestWaveText"));
    }

    [Fact]
    public void Reset_calls_restart_the_wave_loop_and_pause_the_red_spawner()
    {
        Do("click Play");
        Do("click Next Wave");
        Do("wait 1");
        BloodSpawner blood = Find<BloodSpawner>();
        blood.ResetSpawner();
        // ResetSpawner on the red spawner clears gameStarted.
        Assert.False(blood.gameStarted);
        VirusSpawner spawner = Find<VirusSpawner>();
        spawner.virusesPerWave = 9;
        spawner.spawnDelayBetweenViruses = 0.2f;
        spawner.ResetSpawner();
        Assert.Equal("Wave: 0", Text("WaveText"));
        Assert.True(spawner.IsShopOpen());
        // Both values altered above go back to 5 and 0.5.
        Assert.Equal(5, spawner.virusesPerWave);
        Assert.Equal(0.5f, spawner.spawnDelayBetweenViruses);
        // The count of "Virus Spawned" markers stays the same over 2 s, so no wave spawns while
        // the shop is open.
        int spawned = output.ToString().Split("Virus Spawned").Length;
        Do("wait 2");
        Assert.Equal(spawned, output.ToString().Split("Virus Spawned").Length);

        Do("click Next Wave");
        Assert.Equal("Wave: 1", Text("WaveText"));
        Do("wait 4.9");
        // Still no red cell 4.9 s into the new wave, so the red timer starts again from zero.
        Assert.Empty(RedCells());
    }

    [Fact]
    public void Vaccine_copies_keep_the_game_going_after_the_originals_die()
    {
        Do("click Play");
        GameObject prefab = Find<BloodSpawner>().bloodCellPrefab;
        GameObject[] originals = { Place(prefab, new Vector3(-3f, 0f, 0f)), Place(prefab, new Vector3(3f, 0f, 0f)) };
        foreach (GameObject original in originals)
            GameManager.Instance.RegisterPlayerCell();
        GameManager.Instance.playerMoney = 1000;
        Offer("Vaccine (RARE)");
        Do("click Vaccine (RARE)");

        foreach (GameObject copy in RedCells().Except(originals))
            copy.transform.position += new Vector3(0f, 3f, 0f);
        foreach (GameObject original in originals)
            PlaceVirus(original.transform.position);
        Do("wait 0.1");
        Assert.All(originals, original => Assert.True(original == null));
        Assert.Equal(2, RedCells().Length);
        // Two copies remain after the originals die, so time keeps running.
        Assert.Equal(1f, Time.timeScale);
    }
}
