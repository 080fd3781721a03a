using UnityEngine;

/// <summary>
/// 일시정지, 부활, 새 유닛 화면.
/// </summary>
public class SceneManager : MonoBehaviour {

	static SceneManager m_Instance;

	public GameObject m_PauseGame;
	public GameObject m_ReviveBtn;
	public GameObject m_NewUnitScene;

	/// <summary>
	/// 시작할 때 저장된 게임을 불러오는 중. GameManager.Start 가 끝난 뒤 첫 Update 에서 false.
	/// </summary>
	public bool m_isPauseGameStart = false;
	bool m_PauseMode = false;

	public static SceneManager Inst()
	{
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
		m_isPauseGameStart = true;
	}

	void Update()
	{
		m_isPauseGameStart = false;
	}

	public void PauseGame()
	{
		Time.timeScale = 0f;
		m_PauseGame.SetActive(true);
		m_PauseMode = true;
	}

	public void PlayGame()
	{
		Time.timeScale = 1f;
		m_PauseGame.SetActive(false);
		m_PauseMode = false;
	}

	public bool IsPauseMode()
	{
		return m_PauseMode;
	}

	public void ShowReviveStartBtn(bool show)
	{
		m_ReviveBtn.SetActive(show);
	}

	public void GoNewUnitSCene()
	{
		m_NewUnitScene.SetActive(true);
	}

	/// <summary>
	/// 동영상 광고 보상: 마지막 스냅샷으로 다시 시작, 부활은 한번만.
	/// </summary>
	public void RevivePlay()
	{
		GameManager.Inst().InitGame(true);
		GameManager.Inst().GameStart(true);
		ShowReviveStartBtn(false);
	}
}
