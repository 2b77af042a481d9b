/*
 * Keeps its GameObject alive across scene loads by marking it in Awake.
 */
using UnityEngine;

//继承自MonoBehaviour，挂在绑定对象上。
//用于那些不受场景影响，不被销毁的对象
public class LongLive : MonoBehaviour {

        void Awake(){
            DontDestroyOnLoad(gameObject);
        }
        
	void Start () {
	
	}
	
	void Update () {
	
	}
}
