using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// режим случайной генерации
/// </summary>
public class FreeMode : MonoBehaviour {

    /// <summary>
    /// наборы для создания новых туннелей
    /// </summary>
    [Serializable]
    public class TunnelSetup
    {
        /// <summary>
        /// тип туннеля
        /// </summary>
        public MainPathController.Tunnels tunnel;
        /// <summary>
        /// сложность
        /// </summary>
        public List<ObstacleDifficult> obstacleDifficults;

    }
    /// <summary>
    /// набор для определения сложности
    /// </summary>
    [Serializable]
    public class ObstacleDifficult
    {
        /// <summary>
        /// препятствие
        /// </summary>
        public MainPathController.ObstacleToCreate obstacle;
        /// <summary>
        /// сложность
        /// </summary>
        public int difficult;

    }
    /// <summary>
    /// контроллер маршрутов
    /// </summary>
    private MainPathController mainPath;
    /// <summary>
    /// текущий набор маршрутов
    /// </summary>
    private MainPathController.TunnelSet currentTunnelSet;
    /// <summary>
    /// шаги для изменений...
    /// </summary>
    private float stepTime = 10;
    /// <summary>
    /// ... скорости
    /// </summary>
    private float stepToChangeSpeed;
    /// <summary>
    /// максимальный шаг для изменения скорости
    /// </summary>
    private float changeSpeedStepsMax = 3;
    /// <summary>
    /// шаги для изменений сложности маршрутов
    /// </summary>
    private float stepToChangeDifficult;
    /// <summary>
    /// текущая сложность
    /// </summary>
    private int difficult = 3;
    /// <summary>
    /// максимальный шаг для изменения сложности
    /// </summary>
    private float changeDifficultStepsMax = 2;
    /// <summary>
    /// шаг для изменения цвета
    /// </summary>
    private float stepToChangeColor;
    /// <summary>
    /// максимальный шаг для изменения цвета
    /// </summary>
    private float changeColortStepsMax = 2;
    /// <summary>
    /// все возможные цвета
    /// </summary>
    public List<Color> allCollorsToFreeMode;


    /* Obstacles */

    /// <summary>
    /// аптечка
    /// </summary>
    public MainPathController.ObstacleToCreate health;
    /// <summary>
    /// топливо
    /// </summary>
    public MainPathController.ObstacleToCreate fuel;
    /// <summary>
    /// гайка
    /// </summary>
    public MainPathController.ObstacleToCreate note;
    /// <summary>
    /// ракета
    /// </summary>
    public MainPathController.ObstacleToCreate rocket;
    /// <summary>
    /// вероятность появления топлива
    /// </summary>
    public float FuelProbability;
    /// <summary>
    /// вероятность появления аптечки
    /// </summary>
    public float HealthProbability;
    /// <summary>
    /// вероятность появления гаек
    /// </summary>
    public float NoteProbability;
    /// <summary>
    /// вероятность появления ракета
    /// </summary>
    public float RocketProbability;

    /* Setup */
    /// <summary>
    /// настройки
    /// </summary>
    public List<TunnelSetup> allSetups;

    /// <summary>
    /// Init is also called from OnEnabled, which Unity never calls because of its name, so only
    /// Start runs it.
    /// </summary>
    private void Start()
    {
        Init();
    }
	/// <summary>
    /// инициализация
    /// </summary>
    private void Init()
    {
        // Если главный контроллер существует
        if (MainFlowController.currentFlowController != null)
        {
            mainPath = MainFlowController.currentFlowController.mainPathController;
            currentTunnelSet = mainPath.returnCurrentSet();
            // Detached so it persists independently of its former parent.
            gameObject.transform.parent = null;
            StartCoroutine(RachangeCycle());
        }
    }
    /// <summary>
    /// перезапуск цикла
    /// </summary>
    /// <returns>корутина</returns>
    private System.Collections.IEnumerator RachangeCycle()
    {
        // Every 10 s one step runs, and the cycle reschedules itself forever while the object is
        // active.
        yield return new WaitForSeconds(stepTime);
        changeSpeed();
        randomSkin();
        changeDifficult();
        // The tunnel is built after the difficulty has been raised, so the new difficulty applies
        // at once; colour changes after it.
        makeTunnel();
        changeColor();
        StartCoroutine(RachangeCycle());
    }
	/// <summary>
    /// изменить скорость
    /// </summary>
    private void changeSpeed()
    {
        stepToChangeSpeed++;

        if (stepToChangeSpeed >= changeSpeedStepsMax)
        {
            stepToChangeSpeed = 0;
            // Speed rises by 5 every 3 steps (30 s) until it reaches 100 or more.
            if(currentTunnelSet.speed<100)
                currentTunnelSet.speed += 5;
        }
    }
    /// <summary>
    /// изменить сложность
    /// </summary>
    private void changeDifficult()
    {
        stepToChangeDifficult++;

        if (stepToChangeDifficult >= changeDifficultStepsMax)
        {
            stepToChangeDifficult = 0;
            // Difficulty starts at 3 and rises by 1 every 2 steps (20 s), capped at 18.
            if(difficult<18)
                difficult++;
        }
    }
    /// <summary>
    /// изменить цвет
    /// </summary>
    private void changeColor()
    {
        stepToChangeColor++;

        if (stepToChangeColor >= changeColortStepsMax)
        {
            stepToChangeColor = 0;
            // Every second step picks a random fog colour; the list must not be empty or the
            // lookup throws.
            currentTunnelSet.FogColor = allCollorsToFreeMode[UnityEngine.Random.Range(0, allCollorsToFreeMode.Count)];
        }
    }
    /// <summary>
    /// создать новый туннель
    /// </summary>
    public void makeTunnel()
    {
        if (allSetups != null && allSetups.Count>0)
        {
            //Выбирается случайный тип туннеля
            TunnelSetup curTun = allSetups[UnityEngine.Random.Range(0, allSetups.Count)];
            currentTunnelSet.type = curTun.tunnel;
            // Name is the tunnel type plus a random number 0 to 99, so names can repeat.
            currentTunnelSet.name = curTun.tunnel.ToString() + UnityEngine.Random.Range(0, 100).ToString();
            //Создается последовательность "компонентов" для туннеля
            List<MainPathController.ObstacleToCreate> allObstacles = new List<MainPathController.ObstacleToCreate>();

            //Сложность туннеля (задается кол-вом препятствий)
            float difToCreate = difficult;

            if (curTun.obstacleDifficults != null && curTun.obstacleDifficults.Count > 0)
            {
                // Fills the difficulty budget with random obstacles. A remainder that no obstacle
                // fits any more is dropped, so the loop ends.
                while (difToCreate > 0)
                {
                    // Выбирается случайное препятствие со своей сложностью
                    ObstacleDifficult curDif = curTun.obstacleDifficults[UnityEngine.Random.Range(0, curTun.obstacleDifficults.Count)];

                    //Препятствие добавляется в туннель,
                    // если оставшаяся сложность не меньше сложности препятствия
                    if (difToCreate >= curDif.difficult)
                    {
                        // Убавляем от текущей сложности туннеля сложность нового 
                        // препятствия и добавляем препятствие 
                        difToCreate -= curDif.difficult;
                        allObstacles.Add(curDif.obstacle);
                    }
                    else if (!curTun.obstacleDifficults.Exists(o => o.difficult <= difToCreate))
                    {
                        difToCreate = 0;
                    }

                    // Если сложность туннеля меньше или равна 3
                    if (difToCreate <= 3 && difToCreate >= 0)
                    {
                        // Выбираем препятствие с оставшейся сложностью, чтобы "занулить" стоимость туннеля
                        bool freeBlock = false;
                        foreach (ObstacleDifficult d in curTun.obstacleDifficults)
                        {
                            // Adds every obstacle whose cost exactly equals the remainder. After
                            // the first match the remainder is 0, so later ones only match cost-0
                            // entries, and those are added too.
                            if (d.difficult == difToCreate)
                            {
                                difToCreate -= d.difficult;
                                allObstacles.Add(d.obstacle);
                                freeBlock = true;
                            }
                        }

                        // Если подходящего препятствия для данного туннеля нет,
                        // а сложность туннеля <= 3, жестко обнуляем сложность.
                        // В таком случае, на растояний в около 3-х единиц, будут осутсвовать 
                        // препятствия.
                        if (!freeBlock)
                        {
                            // An unfillable remainder of 3 or less is dropped, leaving a short gap
                            // with no obstacles.
                            difToCreate = 0;
                        }
                    }
                }

                // Если шанс появления этого препятствия прошел
                if (UnityEngine.Random.value < FuelProbability) allObstacles.Add(fuel);
                // Each pickup is rolled independently, so a tunnel can get any number of them,
                // from none to all four.
                if (UnityEngine.Random.value < HealthProbability) allObstacles.Add(health);
                if (UnityEngine.Random.value < NoteProbability) allObstacles.Add(note);
                if (UnityEngine.Random.value < RocketProbability) allObstacles.Add(rocket);

                //Созданный список присваивается текущей наборе
                currentTunnelSet.obstacles = allObstacles;
            }
        }
    }
    /// <summary>
    /// Устанавливает случайный скин для туннеля
    /// </summary>
    private void randomSkin()
    {
        // Range with ints excludes the upper bound, so this picks 0, 1 or 2 with equal chance.
        int skin = UnityEngine.Random.Range(0, 3);
        switch (skin)
        {
            case 0:
                currentTunnelSet.setting = MainPathController.TunnelSettings.lava;
                break;
            case 1:
                currentTunnelSet.setting = MainPathController.TunnelSettings.pipes;
                break;
            case 2:
                currentTunnelSet.setting = MainPathController.TunnelSettings.stone;
                break;
        }
    }
    /// <summary>
    /// при включении
    /// </summary>
    private void OnEnabled()
    {
        Init();
    }
}
