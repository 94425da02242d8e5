#!/usr/bin/env bash
# A stand-in LAN of network namespaces, not a real network (iproute2, run as root; build first):
# telviro-pos with bridge br0 (10.66.0.1/24), and the stand-in printers of stubs/PrinterStub in
# telviro-prn1 (10.66.0.11) and telviro-prn2 (10.66.0.12), joined to br0 by veth pairs.
# Usage: bash stubs/lan.sh COMMAND [ARG...] runs the command inside telviro-pos, then removes it all
# and exits with the command's status. Broadcasts there stay inside these namespaces.
set -u
stub="$(cd "$(dirname "$0")" && pwd)/PrinterStub/bin/Debug/net10.0/PrinterStub.dll"
pids=()

cleanup() {
    for pid in ${pids[@]+"${pids[@]}"}; do kill "$pid" 2>/dev/null; done
    wait 2>/dev/null
    for ns in telviro-pos telviro-prn1 telviro-prn2; do ip netns del "$ns" 2>/dev/null; done
    return 0
}

# printer N address model fw country number uniqNumber nip localnumber
printer() {
    local veth=veth$1 ns=telviro-prn$1 address=$2
    shift 2
    ip netns add "$ns"
    ip -n "$ns" link set lo up
    ip -n telviro-pos link add "$veth" type veth peer name eth0 netns "$ns"
    ip -n telviro-pos link set "$veth" master br0 up
    ip -n "$ns" addr add "$address/24" dev eth0
    ip -n "$ns" link set eth0 up
    ip -n "$ns" route add default dev eth0
    ip netns exec "$ns" dotnet "$stub" "$@" &
    pids+=($!)
    for _ in $(seq 100); do
        ip netns exec "$ns" ss -Hlun 'sport = :6000' | grep -q . && return 0
        sleep 0.2
    done
    echo "lan.sh: the stand-in printer in $ns does not listen on UDP 6000" >&2
    return 1
}

cleanup
trap cleanup EXIT
set -e
[ -f "$stub" ] || { echo "lan.sh: build first ($stub is missing)" >&2; exit 1; }
ip netns add telviro-pos
ip -n telviro-pos link set lo up
ip -n telviro-pos link add br0 type bridge
ip -n telviro-pos addr add 10.66.0.1/24 dev br0
ip -n telviro-pos link set br0 up
ip -n telviro-pos route add default dev br0
printer 1 10.66.0.11 FP210 1.146H 16 ABC0000011 0000000011 1234567890 1
printer 2 10.66.0.12 FP210E 2.010A 17 ABC0000012 0000000012 9876543210 2
set +e
ip netns exec telviro-pos "$@"
exit $?
