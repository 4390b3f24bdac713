/*
 * Sets up a hand target that registers two shake areas with the camera, fades its surfaces in,
 * then checks each frame for opposite motion in those areas until time_stay runs out. restart
 * builds the areas, starts the fade-in and schedules wakeup half a second later. wakeup sets the
 * flag that Update checks. Success plays an effect and adds a point; a timeout deducts one. Either
 * way the object is later removed.
 */
using UnityEngine;

namespace TorraLor
{
	public class handcontrol : MonoBehaviour {

		public GameObject hand_eff;
		public float time_stay;
		public GameObject[] surfaces;
		public Material m_diff;
		public Material m_outside;
		public GameObject ani;
		public GameObject control;
		/// <summary>
		/// Created in restart and removed from the camera's shakeAreas list in disappear.
		/// </summary>
		TortaLinCamera.ShakeArea sa1 = null;
		TortaLinCamera.ShakeArea sa2 = null;
		float start_time = 0;
		bool f = false;
		/// <summary>
		/// Counts qualifying frames. It goes back to zero whenever either area reports zero shake.
		/// </summary>
		int count;

		void effclear(){
			disappear();
		}
		/// <summary>
		/// Both areas must leave the camera list before the object is destroyed, or they stay
		/// registered there.
		/// </summary>
		void disappear(){
			TortaLinManager.instance.webCamera.shakeAreas.Remove(sa1);
			TortaLinManager.instance.webCamera.shakeAreas.Remove(sa2);
			Destroy(gameObject);
		}

		void wakeup(){
			count=0;
			f = true;
			start_time = Time.time;
			for(int i=0;i<surfaces.Length;i++){
				surfaces[i].gameObject.GetComponent<Renderer>().material = m_outside;
			}
			ani.GetComponent<Animation>().Play ();
		}
		public void restart(){
			float a,b;
			float yy,xx;
			if(gameObject.transform.position.y>20){
				yy = 4;
			}else{
				yy = 5;
			}

			if(gameObject.transform.position.x>0){
				gameObject.transform.localScale = new Vector3(-1,1,1);
				xx = 10;
			}else{
				xx = 5;
			}

			sa1 = new TortaLinCamera.ShakeArea ();
			// Maps world position to an 80-wide rectangle, with sa1 placed 90 units right of sa2.
			// For example, x=2 and y=22 give xx=10 and yy=4, so a=(12/20)*560+90=426 and
			// b=(2/8)*400=100.
			a = (gameObject.transform.position.x+xx)/(xx*2)*560+90;
			b = (yy-(gameObject.transform.position.y-20))/(yy*2)*400;
			sa1.position = new Rect (a,b,80,80) ;                                                   
			TortaLinManager.instance.webCamera.shakeAreas.Add (sa1);
			sa1.useCenter = true;
			sa1.useDirection =true;
			sa2 = new TortaLinCamera.ShakeArea ();
			a = (gameObject.transform.position.x+xx)/(xx*2)*560;
			b = (yy-(gameObject.transform.position.y-20))/(yy*2)*400;
			sa2.position = new Rect (a,b,80,80) ;                                                   
			TortaLinManager.instance.webCamera.shakeAreas.Add (sa2);
			sa2.useCenter = true;
			sa2.useDirection =true;

			for(int i=0;i<surfaces.Length;i++){
				surfaces[i].gameObject.GetComponent<Renderer>().material = m_diff;
				surfaces[i].gameObject.GetComponent<Renderer>().material.color = new Color(m_diff.color.r,m_diff.color.g,m_diff.color.b,0);
				// The first changeALPHA_once on each surface starts from a zero-alpha material;
				// the second one is used when the target leaves.
				surfaces[i].GetComponents<changeALPHA_once>()[0].enabled = true;
				surfaces[i].GetComponents<changeALPHA_once>()[0].clear();
				surfaces[i].GetComponents<changeALPHA_once>()[0].runonce();
			}
			// Update does nothing until wakeup sets f, so sa1 and sa2 already exist when they are
			// read.
			Invoke("wakeup",0.5f);
		}
	
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
			if(f){
				if(Time.time-start_time<time_stay){
					// Success needs more than 10 frames, so eleven, where sa1 moves in negative x
					// and sa2 in positive x, with no frame between them where either shake is
					// zero.
					if((sa1.direction.x<0)&&(sa2.direction.x>0)){
						count ++;     
					}
					if(count>10){
						control.GetComponent<mycontrol>().soundcontrol.playEffectSound(1);
						GameObject hand_eff_instance = Instantiate (hand_eff);
						hand_eff_instance.transform.parent = gameObject.transform.parent;
						hand_eff_instance.transform.localPosition = gameObject.transform.localPosition;
						for(int i=0;i<surfaces.Length;i++){
							surfaces[i].gameObject.GetComponent<Renderer>().material = m_diff;
							surfaces[i].gameObject.GetComponent<Renderer>().material.color = new Color(m_diff.color.r,m_diff.color.g,m_diff.color.b,1f);
							surfaces[i].GetComponents<changeALPHA_once>()[1].enabled = true;
							surfaces[i].GetComponents<changeALPHA_once>()[1].clear();
							surfaces[i].GetComponents<changeALPHA_once>()[1].runonce();
						}
						// effclear just calls disappear; the delay lets the exit fade run first.
						Invoke("effclear",0.5f);
						control.GetComponent<mycontrol>().score_plus();
						count =0 ;
						f=false;
					}

					if((sa1.shake == 0)||(sa2.shake == 0)){
						count = 0;
					}
				}else{
					f= false;
					for(int i=0;i<surfaces.Length;i++){
						surfaces[i].gameObject.GetComponent<Renderer>().material = m_diff;
						surfaces[i].GetComponents<changeALPHA_once>()[1].enabled = true;
						surfaces[i].GetComponents<changeALPHA_once>()[1].clear();
						surfaces[i].GetComponents<changeALPHA_once>()[1].runonce();
					}
					ani.GetComponent<Animation>().Stop();
					control.GetComponent<mycontrol>().score_minus();
					Invoke("disappear",0.5f);
				}
			}
		}
	}
}
