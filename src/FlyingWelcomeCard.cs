/*
 * Flies a card texture from a source transform to an end point under the UI root. After a
 * half-second hold it follows a random curve while spinning and shrinking to zero, with its
 * particle size tied to the card scale. It then stops the particles, starts the bottom UI deck
 * shop animation, waits one second and invokes the callback. Init must run before SetCardId, since
 * SetCardId reads the transform cached there.
 */
using UnityEngine;
using System.Collections;

public class FlyingWelcomeCard : MonoBehaviour
{
	private Transform _transform;
	private Transform _cardTr;
	
	private Vector3 _start;
	private Vector3 _end;
	
	private Vector3 _startScale = new Vector3(1f, 1f, 1f);
	private Vector3 _endScale = new Vector3(0f, 0f, 0f);
	
	private float _speed = 0.4f;
	private float _rotSpeed = 480f;
	
	private System.Action _action;
	
	private ParticleSystem _particle;
	private ParticleScaler _particleScale;
	
	public void Init(Transform transform, Vector3 end, System.Action action)
	{
		_action = action;
		
		_start = transform.position;
		_end = end;
		
		_transform = base.transform;
		_transform.parent = GameObject.Find("UI Root").transform;
		_transform.localScale = _startScale;
		_transform.rotation = transform.rotation;
		_cardTr = _transform.Find("Texture");
		_particle = _transform.Find("Particle").GetComponent<ParticleSystem>();
		_particleScale = _particle.GetComponent<ParticleScaler>();
		
		_transform.position = _start;
		
		StartCoroutine(MoveProc());
	}
	
	public void SetCardId(int card_id)
	{
		UITexture card = _transform.Find("Texture").GetComponent<UITexture>();
		if (card != null)
		{
			// For card_id 7 this loads CardShop/7_SHOP_F.
			card.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_F", card_id));
		}
	}
	
	private IEnumerator MoveProc()
	{
		float fs = 0f;
		//파티클 초기상태 생성크기
		_particleScale.particleScale = 1f;
		while (fs < 1f)
		{
			fs += Time.deltaTime * 2f;
			yield return null;
		}
		
		
		Vector3 mid = (_end - _start) * 0.3f;
		Vector3 temp = new Vector3();
		
		// y rises 1.95 to 3.12 units above the start. x shifts either left by 0.8 to 1.5 or right
		// by 0.7 to 1.4, chosen by a coin flip.
		mid.y = _start.y + UnityEngine.Random.Range(15, 25) * 0.13f;
		float minx = UnityEngine.Random.Range(-15, -7) * 0.1f;
		float maxx = UnityEngine.Random.Range(7, 15) * 0.1f;
		mid.x = _start.x + (UnityEngine.Random.Range(0, 2) == 0 ? minx : maxx);
		
		fs = 0f;
		float deltaTime = 0f;
		float speed = _speed;
		
		while (fs < 1f)
		{
			deltaTime = Time.smoothDeltaTime;
			
			// Speed starts at 0.4 and gains 0.7 per second, so the flight takes about 1.2 seconds.
			fs += deltaTime * speed;
			speed += Time.deltaTime * 0.7f;
			
			temp = Vector3.Lerp(_start, mid, fs);
			_transform.position = Vector3.Lerp(temp, _end, fs);
			_cardTr.localScale = Vector3.Lerp(_startScale, _endScale, fs);
			//파티클 크기 연계
			_particleScale.particleScale = _cardTr.localScale.x;
			
			_cardTr.Rotate(Vector3.forward * _rotSpeed * deltaTime);
			
			yield return null;
		}

		fs = 0f;
		_particle.Stop();
		BotUI.Instance.DeckshopAniPlay();
		while (fs < 1f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		_action();
	}
}
