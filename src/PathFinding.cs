/*
 * Finds a lowest-cost route between two Path_node objects by best-first search, with cost the
 * running sum of each node's pf_roadvalue and no heuristic term. FindPath first resets the search
 * fields on every maze grid, keeps the open list sorted by total, and records parents; Buildpath
 * then walks those parents back from the goal. Path_node subclasses supply neighbours and debug
 * colouring.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinding : MonoBehaviour {

	public PathFinding() {
	}

	private static int maxtrynode = 9999 ;

	public static List<Path_node> Buildpath(Path_node endgrid){
		List<Path_node> pathgrids = new List<Path_node>();
		pathgrids.Add(endgrid);
		Path_node parentnode = endgrid.pf_parentPath;
		while(parentnode!=null){
			// A cycle of parent links ends the walk.
			if( pathgrids.Contains(parentnode) ){
				break;
			}
			pathgrids.Insert(0,parentnode);
			parentnode = parentnode.pf_parentPath;
		}
		return pathgrids;
	}
	
	//A*算法
	public static List<Path_node> FindPath(Path_node startgrid, Path_node endgrid){
		return PathFinding.FindPath(startgrid,endgrid,-1,0);
	}
	/// <summary>
	/// Returns nodes from start to end inclusive, or null when the open list empties or trylimit
	/// nodes have been taken; a trylimit of zero or less means maxtrynode.
	/// </summary>
	public static List<Path_node> FindPath(Path_node startgrid, Path_node endgrid, int trylimit, int searchType){
		List<Path_node> openList = new List<Path_node>();				//候选集合
		List<Path_node> closedList = new List<Path_node>();				//已选集合
		openList.Add(startgrid);										//候选集合中加入起点
		
		// 初始化所有点
		for (int i=0; i<MazeGenerator.instance.mazegrids.Length; i++)
		{
			MazeGenerator.instance.mazegrids[i].pf_parentPath = null;
			MazeGenerator.instance.mazegrids[i].pf_totalvalue = 0;
		}
		
		startgrid.pf_parentPath = null;
		// E.g. start with road value 1 and a neighbour of road value 2 gives that neighbour a
		// total of 3.
		startgrid.pf_totalvalue = startgrid.pf_roadvalue;
		//开始寻路
		if(trylimit<=0){
			trylimit = maxtrynode;
		}
		
		int trycount=0;
		do{
			trycount ++;
			Path_node current = openList[0];//取出候选集合中的第一个
			openList.RemoveAt(0);			//从候选集合中移除该点
			closedList.Add(current);	//把它加入已选集合中
			if(debug_){
				current.changeNodeColor(new Color(1f,0f,0f,1f));
			}
			if(current==endgrid){
				return Buildpath(current);	//先让一个对象做判定，如果为终点的话，直接就停止并返回路径
			}
			List<Path_node> neighbours = new List<Path_node>();//current寻找可以到达的相邻对象
			neighbours = current.GetNeighbourNodes(searchType);
			for(int i = 0; i < neighbours.Count; i++){	//遍历该点的每一个可到达的相邻节点
				Path_node neighbour = neighbours[i];//拿出相邻的一个节点
				int newTotal = current.pf_totalvalue + neighbour.pf_roadvalue;
				if(neighbour != null){
					// A closed node reached more cheaply gets its total and parent updated but is
					// not put back in the open list.
					if (closedList.Contains(neighbour) && neighbour.pf_totalvalue <= newTotal) continue; 
					//假如该相邻节点在closdelist里，而且相邻估值更小的话，就直接跳过
					if ( closedList.Contains(neighbour) && neighbour.pf_totalvalue > newTotal) { 
						//假如该相邻节点在closdelist里，但是估值更大的话，就把该对象的估值改小
						neighbour.pf_totalvalue = newTotal;
						neighbour.pf_parentPath = current;	//当前节点设为该节点的父节点
						if(debug_){
							neighbour.changeNodeColor(new Color(0f,0f,0f,1f));
						}
					}
					else if ( !openList.Contains(neighbour) || neighbour.pf_totalvalue > newTotal){ 
						//假如该相邻节点不在openlist里，或者经由当前节点的估值更小，就进行相应的赋值
						neighbour.pf_totalvalue = neighbour.pf_roadvalue + current.pf_totalvalue;	//相邻对象，估值为父亲节点的估值加上父子之间的距离
						neighbour.pf_parentPath = current;	//当前节点设为该节点的父节点
						
						if( !openList.Contains(neighbour)){	//假如没在openlist里
							if(debug_){
								neighbour.changeNodeColor(new Color(0f,1f,0f,1f));
							}
							// Insert before the first entry with an equal or larger total, so ties
							// go in front: totals 2,4 plus a new 4 give 2,4(new),4.
							int index=0;
							for(; index < openList.Count; index++){
								if(neighbour.pf_totalvalue <= openList[index].pf_totalvalue){
									break;//估值最小的放在候选集合的最靠前
								}
							}
							openList.Insert(index,neighbour);
						}
					}
				}
			}
			if(debug_){
				current.changeNodeColor(new Color(0f,0f,1f,1f));
			}
		}while(openList.Count>0 && trycount<trylimit);
		return null;	//如果直到候选集合为0，终点也没有添加到已选集合中，说明寻路失败，即探索结束
	}

	private static bool debug_=false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}
}
public class Path_node : MonoBehaviour {

	public Path_node() {
	}
	
	public Path_node pf_parentPath;	//反向指针指向父节点，能理清路线的方向
	public int pf_totalvalue;		//结点的估值
	/// <summary>
	/// Cost charged for entering this node; defaults to 1.
	/// </summary>
	public int pf_roadvalue = 1;		//经过该结点的距离值
	
	public virtual void changeNodeColor(Color color){}

	public virtual List<Path_node> GetNeighbourNodes(int searchType){return new List<Path_node>();}
}
