/* Stand-in for Windows' IP Helper (iphlpapi.dll), built into libiphlpapi.so beside webloader.exe,
   where Mono loads it for "iphlpapi.dll". GetExtendedTcpTable for AF_INET and
   TCP_TABLE_OWNER_PID_ALL reads this machine's /proc/net/tcp and finds each row's owning PID
   through the socket inodes in /proc/PID/fd. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122

/* MIB_TCPROW_OWNER_PID */
struct tcp_row
{
	unsigned int state, local_addr, local_port, remote_addr, remote_port;
	int owning_pid;
};

/* Linux's TCP states (1 ESTABLISHED .. 11 CLOSING) as Windows' MIB_TCP_STATE */
static const unsigned int states[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 9, 2, 10 };

/* Gives each row the PID of the process holding a descriptor of its socket inode. */
static void find_pids(struct tcp_row *rows, unsigned long *inodes, unsigned int count)
{
	DIR *proc = opendir("/proc");
	struct dirent *p, *f;
	char path[300], link[64];
	unsigned long inode;
	unsigned int i;
	while (proc && (p = readdir(proc)))
	{
		snprintf(path, sizeof path, "/proc/%s/fd", p->d_name);
		DIR *fd = p->d_name[0] >= '1' && p->d_name[0] <= '9' ? opendir(path) : NULL;
		while (fd && (f = readdir(fd)))
		{
			snprintf(path, sizeof path, "/proc/%s/fd/%s", p->d_name, f->d_name);
			ssize_t n = readlink(path, link, sizeof link - 1);
			link[n > 0 ? n : 0] = 0;
			if (sscanf(link, "socket:[%lu]", &inode) == 1)
				for (i = 0; i < count; i++)
					if (inodes[i] == inode && inode != 0)
						rows[i].owning_pid = atoi(p->d_name);
		}
		if (fd)
			closedir(fd);
	}
	if (proc)
		closedir(proc);
}

unsigned int GetExtendedTcpTable(void *table, unsigned int *size, int order, unsigned int af, int table_class, unsigned int reserved)
{
	struct tcp_row *rows = NULL;
	unsigned long *inodes = NULL;
	unsigned int count = 0, la, lp, ra, rp, st, needed;
	unsigned long inode;
	char line[512];
	FILE *tcp;
	if (af != AF_INET || table_class != 5)
		return ERROR_INVALID_PARAMETER;
	tcp = fopen("/proc/net/tcp", "r");
	while (tcp && fgets(line, sizeof line, tcp))
		if (sscanf(line, " %*u: %x:%x %x:%x %x %*s %*s %*s %*u %*u %lu", &la, &lp, &ra, &rp, &st, &inode) == 6)
		{
			rows = realloc(rows, (count + 1) * sizeof *rows);
			inodes = realloc(inodes, (count + 1) * sizeof *inodes);
			struct tcp_row row = { st < 12 ? states[st] : 0, la, htons(lp), ra, htons(rp), 0 };
			rows[count] = row;
			inodes[count++] = inode;
		}
	if (tcp)
		fclose(tcp);
	needed = sizeof(unsigned int) + count * sizeof *rows;
	if (table == NULL || *size < needed)
	{
		*size = needed;
		free(rows);
		free(inodes);
		return ERROR_INSUFFICIENT_BUFFER;
	}
	find_pids(rows, inodes, count);
	*(unsigned int *)table = count;
	memcpy((unsigned int *)table + 1, rows, count * sizeof *rows);
	free(rows);
	free(inodes);
	return 0;
}
